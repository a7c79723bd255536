/*
 * Supplies lookup lists and single values read from SAP HANA and from the Service Layer. These are
 * dropdown sources for accounts, partners, cost centers, departments, tax codes and currencies,
 * plus tax details, approver lists, and the password and API key kept per database. Most methods
 * build SQL in the shared sbQuery builder against the dbName schema, run it through FillDataset or
 * FillDataset_Params on a fresh connection, and map the rows with ConvertTo. Payment terms and
 * CostCenter_DropDownValues instead fetch JSON through GetDataFromServiceLayer. The password, the
 * API key and CostCenter_DropDownValues1 read from the schema returned by
 * ConfigManager.GetSAPDatabase rather than from dbName.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Data;
using PDFScannerCore.Entity;
using Newtonsoft.Json;
using Sap.Data.Hana;

namespace PDFScannerCore
{
    public class clsCommonMethodsDAL : clsHanaDataAccess
    {
        /// <summary>
        /// Shared by every method, and each one replaces it before building its query, so one
        /// instance should serve one call at a time.
        /// </summary>
        StringBuilder sbQuery = new StringBuilder();
        /// <summary>
        /// Reads U_Password from the OHTY row whose name equals dbName. When no row matches,
        /// Rows[0] throws instead of returning ""; with several matches the first row wins.
        /// </summary>
        public String GetSAPUserPassword(string dbName)
        {
            string password = "";

            sbQuery = new StringBuilder();
            sbQuery.Append(" SELECT \"U_Password\"  ");
            sbQuery.Append(" FROM \"" + ConfigManager.GetSAPDatabase() + "\".OHTY T0");
            sbQuery.Append(" WHERE T0.\"name\" = ?   ");//dbName
            string message;
            // Null arguments in this class are sent as "", so no HanaParameter ever carries null.
            using (var dt = FillDataset_Params(sbQuery.ToString(), CommandType.Text, OpenConnection(), out message, new HanaParameter("dbName", dbName ?? "")).Tables[0])
            {
                password = dt.Rows[0][0].ToString();
            }

            return password;
        }
        /// <summary>
        /// Fetches the PaymentTermsTypes collection from the Service Layer and deserializes its
        /// value array. A failed login hands "" to the deserializer.
        /// </summary>
        public List<Entity.clsEntity_PaymentTermsMaster> PaymentTerms_DropDownValues(string dbName)
        {
            string json = GetDataFromServiceLayer("PaymentTermsTypes", dbName);

            List<Entity.clsEntity_PaymentTermsMaster> lstPaymentTermsMaster = JsonConvert.DeserializeObject<List<Entity.clsEntity_PaymentTermsMaster>>(json);
            return lstPaymentTermsMaster;
        }
        /// <summary>
        /// Lists every account in OACT of dbName with no filter. A query error propagates, while a
        /// conversion failure inside ConvertTo yields an empty list or default properties.
        /// </summary>
        public List<Entity.clsEntity_AccountMaster> Account_DropDownValues(string dbName)
        {
            List<Entity.clsEntity_AccountMaster> lstAccountMasters = null;
            sbQuery = new StringBuilder();
            sbQuery.Append(" SELECT \"AcctCode\",\"AcctName\" FROM \"" + QuoteIdentifier(dbName) + "\".OACT ");
            using (var dt = FillDataset(sbQuery.ToString(), OpenConnection()).Tables[0])
            {
                lstAccountMasters = ConvertTo<Entity.clsEntity_AccountMaster>(dt);
            }
            return lstAccountMasters;
        }
        /// <summary>
        /// Partners of one CardType. The type is bound as a parameter, while the schema name goes
        /// through QuoteIdentifier because identifiers cannot be bound.
        /// </summary>
        public List<Entity.clsEntity_BPMaster> BP_DropDownValues(string cardType, string dbName)
        {
            List<Entity.clsEntity_BPMaster> lstBPMasters = null;
            sbQuery = new StringBuilder();
            sbQuery.Append(" SELECT \"CardCode\",\"CardName\" FROM \"" + QuoteIdentifier(dbName) + "\".OCRD WHERE \"CardType\" = ? ");
            string message;
            using (var dt = FillDataset_Params(sbQuery.ToString(), CommandType.Text, OpenConnection(), out message, new HanaParameter("cardType", cardType ?? "")).Tables[0])
            {
                lstBPMasters = ConvertTo<Entity.clsEntity_BPMaster>(dt);
            }
            return lstBPMasters;
        }
        public List<Entity.clsEntity_CostCenter> CostCenter_DropDownValues1(string dbName)
        {
            List<Entity.clsEntity_CostCenter> lstCostCenters = null;
            sbQuery = new StringBuilder();
            // OcrCode and OcrName are aliased to Code and Name so that ConvertTo's name matching
            // fills the cost-center entity.
            sbQuery.Append(" SELECT \"OcrCode\" \"Code\",\"OcrName\" \"Name\" FROM \"" + ConfigManager.GetSAPDatabase() + "\".\"OOCR\" ");
            using (var dt = FillDataset(sbQuery.ToString(), OpenConnection()).Tables[0])
            {
                lstCostCenters = ConvertTo<Entity.clsEntity_CostCenter>(dt);
            }
            return lstCostCenters;
        }
        /// <summary>
        /// Fetches ProfitCenters from the Service Layer and deserializes the value array into cost
        /// centers by their JSON property names.
        /// </summary>
        public List<Entity.clsEntity_CostCenter> CostCenter_DropDownValues(string dbName)
        {
            string json = GetDataFromServiceLayer("ProfitCenters", dbName);

            List<Entity.clsEntity_CostCenter> lstCostCenters = JsonConvert.DeserializeObject<List<Entity.clsEntity_CostCenter>>(json);
            return lstCostCenters;
        }
        public List<Entity.clsEntity_Department> Department_DropDownValues(string dbName)
        {
            List<Entity.clsEntity_Department> lstDepartments = null;
            sbQuery = new StringBuilder();
            // U_Department serves as both Code and Name. Without DISTINCT, a department appears
            // once for every template row that names it.
            sbQuery.Append(" SELECT \"U_Department\" AS \"Code\",\"U_Department\" AS \"Name\" FROM \"" + QuoteIdentifier(dbName) + "\".\"@WORLDSCAN_APPTEMPL\" ");
            using (var dt = FillDataset(sbQuery.ToString(), OpenConnection()).Tables[0])
            {
                lstDepartments = ConvertTo<Entity.clsEntity_Department>(dt);
            }
            return lstDepartments;
        }
        public List<Entity.clsEntity_TaxCode> TaxCode_DropDownValues(string dbName)
        {
            List<Entity.clsEntity_TaxCode> lstTaxCodes = null;
            sbQuery = new StringBuilder();
            // Only rows whose Category is 'I' are listed.
            sbQuery.Append(" SELECT T0.\"Code\", T0.\"Name\" FROM \"" + QuoteIdentifier(dbName) + "\" .OVTG T0 WHERE \"Category\" = 'I' ");

            using (var dt = FillDataset(sbQuery.ToString(), OpenConnection()).Tables[0])
            {
                lstTaxCodes = ConvertTo<Entity.clsEntity_TaxCode>(dt);
            }
            return lstTaxCodes;
        }
        public List<Entity.clsEntity_Currency> Currency_DropDownValues(string dbName)
        {
            List<Entity.clsEntity_Currency> lstCurrency = null;
            sbQuery = new StringBuilder();
            sbQuery.Append(" SELECT T0.\"CurrCode\", T0.\"CurrName\" FROM \"" + QuoteIdentifier(dbName) + "\" .OCRN T0 ");
            using (var dt = FillDataset(sbQuery.ToString(), OpenConnection()).Tables[0])
            {
                lstCurrency = ConvertTo<Entity.clsEntity_Currency>(dt);
            }
            return lstCurrency;
        }
        /// <summary>
        /// Returns the OVTG rows whose Code equals taxCode, including Rate. An unknown code yields
        /// an empty list.
        /// </summary>
        public List<Entity.clsEntity_TaxCode> TaxCode_GetDetails(string taxCode, string dbname)
        {
            List<Entity.clsEntity_TaxCode> lstTaxCode = null;
            sbQuery = new StringBuilder();
            sbQuery.Append(" SELECT \"Code\",\"Name\",\"Rate\" FROM \"" + QuoteIdentifier(dbname) + "\".OVTG where \"Code\" = ? ");

            string message;
            using (var dt = FillDataset_Params(sbQuery.ToString(), CommandType.Text, OpenConnection(), out message, new HanaParameter("taxCode", taxCode ?? "")).Tables[0])
            {
                lstTaxCode = ConvertTo<Entity.clsEntity_TaxCode>(dt);
            }
            return lstTaxCode;
        }
        /// <summary>
        /// Reads the three approver columns of the template rows for one creator and department.
        /// The creator is compared case-insensitively through UPPER on both sides, and the
        /// department is compared exactly.
        /// </summary>
        public List<Entity.clsEntity_ApprovalList> GetApprovalList(string empID, string costCenter, string dbName)
        {
            List<Entity.clsEntity_ApprovalList> lstApprover = null;
            sbQuery = new StringBuilder();
            sbQuery.Append(" SELECT \"U_Appr1\",\"U_Appr2\",\"U_Appr3\" FROM \"" + QuoteIdentifier(dbName) + "\".\"@WORLDSCAN_APPTEMPL\" ");
            sbQuery.Append(" WHERE UPPER(\"U_Creator\") = UPPER(?) AND \"U_Department\" = ? ");

            string message;
            // Parameter order must follow the ? markers: empID for U_Creator first, then
            // costCenter, which is matched against U_Department.
            using (var dt = FillDataset_Params(sbQuery.ToString(), CommandType.Text, OpenConnection(), out message,
                new HanaParameter("empID", empID ?? ""), new HanaParameter("costCenter", costCenter ?? "")).Tables[0])
            {
                lstApprover = ConvertTo<Entity.clsEntity_ApprovalList>(dt);
            }
            return lstApprover;
        }
        /// <summary>
        /// Returns the API key stored for dbName in OHTY: "" when no row matches. A failure
        /// throws.
        /// </summary>
        public string GetAPIKey(string dbName)
        {
            sbQuery = new StringBuilder();
            sbQuery.Append(" SELECT \"U_WAPIKey\" FROM \"" + ConfigManager.GetSAPDatabase() + "\".\"OHTY\" ");
            sbQuery.Append(" WHERE \"name\" = ?  ");
            // OHTY is read from the configured SAP schema, and dbName only selects the row.
            return GetRecord(sbQuery.ToString(), new HanaParameter("dbName", dbName ?? ""));
        }
    }
}
