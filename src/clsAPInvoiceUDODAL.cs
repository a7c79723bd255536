/*
 * Reads and writes AP invoice records kept in a user-defined object (the "@APINVOICE" header
 * table, "@APINVOICE1" service rows and "@APINVOICE2" approver rows), and posts the final purchase
 * invoice once approval is complete. The read methods build HANA SQL text, run it through
 * FillDataset with a connection from OpenConnection, and give the first result table to ConvertTo
 * to build entity lists for the book-keeper and approver views. A record first goes to the Service
 * Layer by POST in AddInvoice_UDO, with its three approvers taken from the approval template.
 * UpdateInvoice_UDO then changes it by PATCH as each approver acts. When the last required
 * approver sets "Y", AddInvoice posts a real purchase invoice and writes the new document key back
 * into "U_SAPDocEn", which is what moves a record from the processed lists to the archived lists.
 * Every query reassigns the shared sbQuery field, so calls on one instance share that builder.
 */
using Microsoft.AspNetCore.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;
using PDFScannerCore.Entity;
using System.Data;
using PDFScannerCore.Helpers;

namespace PDFScannerCore
{
    /// <summary>
    /// Relies on the base class for FillDataset, OpenConnection, ConvertTo and GetRecord; GetRecord
    /// is also used here to run UPDATE statements.
    /// </summary>
    public class clsAPInvoiceUDODAL : clsHanaDataAccess
    {
        #region Variables
        /// <summary>
        /// Scratch builder that each query method replaces with a new instance before appending, so
        /// text from an earlier call never leaks into the next query.
        /// </summary>
        StringBuilder sbQuery = new StringBuilder();
        #endregion

        /// <summary>
        /// Converts any value to text and doubles each single quote so it can sit inside a '...'
        /// SQL literal, e.g. O'Neil becomes O''Neil; the callers wrap the result in quotes
        /// themselves.
        /// </summary>
        private static string EscapeValue(object value)
        {
            string text = Convert.ToString(value);
            return text == null ? null : text.Replace("'", "''");
        }

        /// <summary>
        /// Doubles each double quote so a schema name can sit inside a "..." quoted identifier,
        /// e.g. A"B becomes A""B; a null name stays null.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("\"", "\"\"");
        }

        #region BookKeeper
        /// <summary>
        /// Book-keeper view of records the user created that have no posted invoice yet;
        /// "U_SAPDocEn" stays NULL until AddInvoice succeeds and fills it.
        /// </summary>
        public List<clsEntity_APInvoice_UDO> GetBookKeeper_ProcessedDocuments(string userCode, string dbName)
        {
            List<clsEntity_APInvoice_UDO> documentList = new List<clsEntity_APInvoice_UDO>();
            try
            {
                string query;
                sbQuery = new StringBuilder();
                sbQuery.Append(" Select  T0.\"DocEntry\", T0.\"U_DocumentID\" ");
                sbQuery.Append(" ,T0.\"U_AOrigFName\" ");
                sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"@APINVOICE\" T0 ");
                // UPPER on both sides makes the creator match case-insensitive, so "jdoe" and
                // "JDOE" select the same rows.
                sbQuery.Append(" where UPPER(\"U_Creator\") = UPPER('" + EscapeValue(userCode) + "') AND T0.\"U_SAPDocEn\" IS NULL ");
                query = sbQuery.ToString();

                using (DataTable oDataSetResult = FillDataset(query, OpenConnection()).Tables[0])
                {
                    documentList = ConvertTo<clsEntity_APInvoice_UDO>(oDataSetResult);
                }
            }
            catch (Exception)
            {
                // Rethrows with the original stack trace; no error is turned into a message here,
                // so callers see the database exception itself.
                throw;
            }
            return documentList;
        }

        /// <summary>
        /// Same query as GetBookKeeper_ProcessedDocuments with the opposite test on "U_SAPDocEn",
        /// so every record of a creator lands in exactly one of the two lists.
        /// </summary>
        public List<clsEntity_APInvoice_UDO> GetBookKeeper_ArchivedDocuments(string userCode, string dbName)
        {
            List<clsEntity_APInvoice_UDO> documentList = new List<clsEntity_APInvoice_UDO>();
            try
            {
                string query;
                sbQuery = new StringBuilder();
                sbQuery.Append(" Select  T0.\"DocEntry\", T0.\"U_DocumentID\" ");
                sbQuery.Append(" ,T0.\"U_AOrigFName\" ");
                sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"@APINVOICE\" T0 ");
                // IS NOT NULL picks records for which AddInvoice already stored the posted invoice
                // key.
                sbQuery.Append(" where UPPER(\"U_Creator\") = UPPER('" + EscapeValue(userCode) + "') AND T0.\"U_SAPDocEn\" IS NOT NULL ");
                query = sbQuery.ToString();

                using (DataTable oDataSetResult = FillDataset(query, OpenConnection()).Tables[0])
                {
                    documentList = ConvertTo<clsEntity_APInvoice_UDO>(oDataSetResult);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return documentList;
        }
        #endregion

        #region Approver
        /// <summary>
        /// Approver inbox: one SELECT per approver slot, each keeping records where the user holds
        /// that slot and its status column is still NULL, and none of them already posted.
        /// </summary>
        public List<clsEntity_APInvoice_UDO> GetApprover_InboxDocuments(string userCode, string dbName)
        {
            List<clsEntity_APInvoice_UDO> documentList = new List<clsEntity_APInvoice_UDO>();
            try
            {
                string query;
                sbQuery = new StringBuilder();
                sbQuery.Append(" Select  T0.\"DocEntry\", T0.\"U_DocumentID\",T0.\"U_AOrigFName\", ");
                // The three constant flags tell the form which slot the user is acting in;
                // UpdateInvoice_UDO reads them back as formOpenByApproval1..3 to decide which
                // status is mandatory.
                sbQuery.Append(" TRUE \"formOpenByApproval1\",FALSE \"formOpenByApproval2\",FALSE \"formOpenByApproval3\" ");
                sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"@APINVOICE\" T0 ");
                sbQuery.Append(" where T0.\"U_SAPDocEn\" IS NULL AND ");
                // The user code is upper-cased in C# before escaping, so a null userCode throws
                // here; the column side is upper-cased in SQL, giving a case-insensitive match.
                sbQuery.Append(" (UPPER(T0.\"U_Appr1\") = '" + EscapeValue(userCode.ToUpper()) + "' AND T0.\"U_IsAppr1\" IS NULL) ");
                // UNION ALL keeps duplicates, so a user named in two slots of one record gets two
                // rows, each with a different flag set.
                sbQuery.Append(" UNION ALL ");
                sbQuery.Append(" Select  T0.\"DocEntry\", T0.\"U_DocumentID\",T0.\"U_AOrigFName\", ");
                sbQuery.Append(" FALSE \"formOpenByApproval1\",TRUE \"formOpenByApproval2\",FALSE \"formOpenByApproval3\" ");
                sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"@APINVOICE\" T0 ");
                sbQuery.Append(" where T0.\"U_SAPDocEn\" IS NULL AND ");
                sbQuery.Append(" (UPPER(T0.\"U_Appr2\") = '" + EscapeValue(userCode.ToUpper()) + "' AND T0.\"U_IsAppr2\" IS NULL) ");
                sbQuery.Append(" UNION ALL ");
                sbQuery.Append(" Select  T0.\"DocEntry\", T0.\"U_DocumentID\",T0.\"U_AOrigFName\", ");
                sbQuery.Append(" FALSE \"formOpenByApproval1\",FALSE \"formOpenByApproval2\",TRUE \"formOpenByApproval3\" ");
                sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"@APINVOICE\" T0 ");
                sbQuery.Append(" where T0.\"U_SAPDocEn\" IS NULL AND ");
                sbQuery.Append(" (UPPER(T0.\"U_Appr3\") = '" + EscapeValue(userCode.ToUpper()) + "' AND T0.\"U_IsAppr3\" IS NULL) ");
                query = sbQuery.ToString();
                using (DataTable oDataSetResult = FillDataset(query, OpenConnection()).Tables[0])
                {
                    documentList = ConvertTo<clsEntity_APInvoice_UDO>(oDataSetResult);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return documentList;
        }

        /// <summary>
        /// Records the user approved in any slot that are still waiting to be posted; only status
        /// "Y" counts, so any other status value keeps a record out of this list.
        /// </summary>
        public List<clsEntity_APInvoice_UDO> GetApprover_ProcessedDocuments(string userCode, string dbName)
        {
            List<clsEntity_APInvoice_UDO> documentList = new List<clsEntity_APInvoice_UDO>();
            try
            {
                string query;
                sbQuery = new StringBuilder();
                sbQuery.Append(" Select  T0.\"DocEntry\", T0.\"U_DocumentID\" ");
                sbQuery.Append(" ,T0.\"U_AOrigFName\" ");
                sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"@APINVOICE\" T0 ");
                // Unlike the inbox query, the approver code is compared as stored without UPPER,
                // so the case of userCode must match the column.
                sbQuery.Append(" where T0.\"U_Appr1\" = '" + EscapeValue(userCode) + "' AND T0.\"U_IsAppr1\" = 'Y' AND T0.\"U_SAPDocEn\" IS NULL  ");
                sbQuery.Append(" UNION ALL ");
                sbQuery.Append(" Select  T0.\"DocEntry\", T0.\"U_DocumentID\" ");
                sbQuery.Append(" ,T0.\"U_AOrigFName\" ");
                sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"@APINVOICE\" T0 ");
                sbQuery.Append(" where T0.\"U_Appr2\" = '" + EscapeValue(userCode) + "' AND T0.\"U_IsAppr2\" = 'Y'  AND T0.\"U_SAPDocEn\" IS NULL ");
                sbQuery.Append(" UNION ALL ");
                sbQuery.Append(" Select  T0.\"DocEntry\", T0.\"U_DocumentID\" ");
                sbQuery.Append(" ,T0.\"U_AOrigFName\" ");
                sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"@APINVOICE\" T0 ");
                sbQuery.Append(" where T0.\"U_Appr3\" = '" + EscapeValue(userCode) + "' AND T0.\"U_IsAppr3\" = 'Y'  AND T0.\"U_SAPDocEn\" IS NULL ");
                query = sbQuery.ToString();

                using (DataTable oDataSetResult = FillDataset(query, OpenConnection()).Tables[0])
                {
                    documentList = ConvertTo<clsEntity_APInvoice_UDO>(oDataSetResult);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return documentList;
        }

        /// <summary>
        /// Mirror of GetApprover_ProcessedDocuments restricted to records whose "U_SAPDocEn" is
        /// set, i.e. already posted as purchase invoices.
        /// </summary>
        public List<clsEntity_APInvoice_UDO> GetApprover_ArchivedDocuments(string userCode, string dbName)
        {
            List<clsEntity_APInvoice_UDO> documentList = new List<clsEntity_APInvoice_UDO>();
            try
            {
                string query;
                sbQuery = new StringBuilder();
                sbQuery.Append(" Select  T0.\"DocEntry\", T0.\"U_DocumentID\" ");
                sbQuery.Append(" ,T0.\"U_AOrigFName\" ");
                sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"@APINVOICE\" T0 ");
                // Each branch still requires status "Y" for the user's slot, so an approver sees
                // only the archived records they approved themselves.
                sbQuery.Append(" where T0.\"U_Appr1\" = '" + EscapeValue(userCode) + "' AND T0.\"U_IsAppr1\" = 'Y' AND T0.\"U_SAPDocEn\" IS NOT NULL  ");
                sbQuery.Append(" UNION ALL ");
                sbQuery.Append(" Select  T0.\"DocEntry\", T0.\"U_DocumentID\" ");
                sbQuery.Append(" ,T0.\"U_AOrigFName\" ");
                sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"@APINVOICE\" T0 ");
                sbQuery.Append(" where T0.\"U_Appr2\" = '" + EscapeValue(userCode) + "' AND T0.\"U_IsAppr2\" = 'Y'  AND T0.\"U_SAPDocEn\" IS NOT NULL ");
                sbQuery.Append(" UNION ALL ");
                sbQuery.Append(" Select  T0.\"DocEntry\", T0.\"U_DocumentID\" ");
                sbQuery.Append(" ,T0.\"U_AOrigFName\" ");
                sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"@APINVOICE\" T0 ");
                sbQuery.Append(" where T0.\"U_Appr3\" = '" + EscapeValue(userCode) + "' AND T0.\"U_IsAppr3\" = 'Y'  AND T0.\"U_SAPDocEn\" IS NOT NULL ");
                query = sbQuery.ToString();

                using (DataTable oDataSetResult = FillDataset(query, OpenConnection()).Tables[0])
                {
                    documentList = ConvertTo<clsEntity_APInvoice_UDO>(oDataSetResult);
                }
            }
            catch (Exception)
            {
                throw;
            }
            return documentList;
        }
        #endregion

        /// <summary>
        /// Loads one document with its rows; isUDO "Y" reads the user-defined tables, any other
        /// value reads the posted invoice tables "OPCH" and "PCH1".
        /// </summary>
        public List<clsEntity_APInvoice_UDO> Get_APInvoiceUDO_Details(string docEntry, string isUDO, string dbName)
        {
            List<clsEntity_APInvoice_UDO> documentList = new List<clsEntity_APInvoice_UDO>();
            List<clsEntity_APInvoice_UDO_Rows> documentRowsList = new List<clsEntity_APInvoice_UDO_Rows>();
            List<clsEntity_APInvoice_UDO_Approver_Rows> documentApproverRowsList = new List<clsEntity_APInvoice_UDO_Approver_Rows>();
            try
            {
                string query;
                // The comparison is exact, so "y" or null take the posted-invoice branch.
                if (isUDO == "Y")
                {
                    sbQuery = new StringBuilder();
                    sbQuery.Append(" Select T0.\"DocEntry\",T0.\"DocNum\",T0.\"U_CardCode\",T0.\"U_CardName\" , ");
                    sbQuery.Append(" T0.\"U_DocDate\" ,T0.\"U_DueDate\" ,T0.\"U_TaxDate\" , ");
                    sbQuery.Append(" T0.\"U_CntctCode\",T0.\"U_NumAtCard\" ,T0.\"U_GroupNum\",\"U_CostCenter\",\"U_CostCenter2\",\"U_Curr\", ");
                    sbQuery.Append(" T0.\"U_Comments\" ,T0.\"U_TotBefDi\",T0.\"U_DiscSum\" , ");
                    sbQuery.Append(" T0.\"U_Freight\" ,T0.\"U_VatSum\" ,T0.\"U_DocTotal\" , ");
                    sbQuery.Append(" T0.\"U_Appr1\" ,T0.\"U_Appr2\",T0.\"U_Appr3\",    ");
                    sbQuery.Append(" T0.\"U_IsAppr1\" ,T0.\"U_IsAppr2\",T0.\"U_IsAppr3\",    ");
                    sbQuery.Append(" T0.\"U_DocumentID\"      ");
                    sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"@APINVOICE\" T0 ");
                    // DocEntry is compared as a quoted literal; an unknown key gives an empty
                    // table.
                    sbQuery.Append(" where T0.\"DocEntry\" = '" + EscapeValue(docEntry) + "'");
                    query = sbQuery.ToString();

                    using (DataTable oDataSetResult = FillDataset(query, OpenConnection()).Tables[0])
                    {
                        // A header row must exist: documentList[0] on the next lines throws
                        // ArgumentOutOfRangeException when the key matched nothing.
                        documentList = ConvertTo<clsEntity_APInvoice_UDO>(oDataSetResult);

                        string location = "Uploads";
                        // Builds a relative viewer path, e.g. U_DocumentID "A1" gives
                        // "\Uploads\A1.pdf#zoom=122&toolbar=0&navpanes=0"; the part after # is the
                        // PDF viewer's open parameters.
                        documentList[0].PDFFilePath = "\\" + location + "\\" + documentList[0].U_DocumentID + ".pdf#zoom=122&toolbar=0&navpanes=0";
                    }


                    sbQuery = new StringBuilder();
                    sbQuery.Append(" Select \"U_Dscription\",\"U_Account\" ,\"U_TaxCode\" ,  ");
                    sbQuery.Append(" \"U_TaxAmount\" ,\"U_LineTotal\"    ");
                    sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"@APINVOICE1\" T0 ");
                    sbQuery.Append(" where T0.\"DocEntry\" = '" + EscapeValue(docEntry) + "'");
                    query = sbQuery.ToString();

                    using (DataTable oDataSetResultRows = FillDataset(query, OpenConnection()).Tables[0])
                    {
                        documentRowsList = ConvertTo<clsEntity_APInvoice_UDO_Rows>(oDataSetResultRows);
                    }


                    // Approver history rows exist only for the user-defined record; the
                    // posted-invoice branch leaves documentApproverRowsList empty.
                    sbQuery = new StringBuilder();
                    sbQuery.Append(" Select \"LineId\",\"U_Appr\",\"U_ApprRem\" ,\"U_ApprStat\"  ");
                    sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"@APINVOICE2\" T0 ");
                    sbQuery.Append(" where T0.\"DocEntry\" = '" + EscapeValue(docEntry) + "'");
                    query = sbQuery.ToString();

                    using (DataTable oDataSetResultApproverRows = FillDataset(query, OpenConnection()).Tables[0])
                    {
                        documentApproverRowsList = ConvertTo<clsEntity_APInvoice_UDO_Approver_Rows>(oDataSetResultApproverRows);
                    }
                }
                else
                {
                    // Column aliases rename standard invoice fields to the entity's property
                    // names, so ConvertTo can fill the same class used for the user-defined
                    // record.
                    sbQuery = new StringBuilder();
                    sbQuery.Append(" Select T0.\"DocEntry\",T0.\"DocNum\",T0.\"CardCode\" \"CardCode\",T0.\"CardName\" \"CardName\", ");
                    sbQuery.Append(" T0.\"DocDate\" \"DocDate\",T0.\"DocDueDate\" \"DocDueDate\",T0.\"TaxDate\" \"TaxDate\", ");
                    sbQuery.Append(" T0.\"CntctCode\" \"CntctCode\",T0.\"NumAtCard\" \"NumAtCard\",T0.\"GroupNum\" \"GroupNum\", ");
                    sbQuery.Append(" T0.\"Comments\" \"Comments\",T0.\"DiscSum\" \"Header_DiscSum\", ");
                    // TotalExpns is exposed as Freight and DiscSum/VatSum under Header_ prefixes,
                    // matching names the entity uses instead of the U_ fields.
                    sbQuery.Append(" T0.\"TotalExpns\" \"Freight\",T0.\"VatSum\" \"Header_VatSum\",T0.\"DocTotal\" \"DocTotal\" ");
                    sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"OPCH\" T0 ");
                    sbQuery.Append(" where T0.\"DocEntry\" = '" + EscapeValue(docEntry) + "'");
                    query = sbQuery.ToString();

                    using (DataTable oDataSetResult = FillDataset(query, OpenConnection()).Tables[0])
                    {
                        documentList = ConvertTo<clsEntity_APInvoice_UDO>(oDataSetResult);
                    }

                    sbQuery = new StringBuilder();
                    sbQuery.Append(" Select \"Dscription\" \"ItemDescription\",\"VatGroup\",  ");
                    sbQuery.Append(" \"VatSum\" \"NetTaxAmount\",\"LineTotal\" \"LineTotal\"  ");
                    sbQuery.Append(" from \"" + EscapeIdentifier(dbName) + "\".\"PCH1\" T0 ");
                    sbQuery.Append(" where T0.\"DocEntry\" = '" + EscapeValue(docEntry) + "'");
                    query = sbQuery.ToString();

                    using (DataTable oDataSetResultRows = FillDataset(query, OpenConnection()).Tables[0])
                    {
                        documentRowsList = ConvertTo<clsEntity_APInvoice_UDO_Rows>(oDataSetResultRows);
                    }
                }
                // Row lists are attached to the header only when they hold entries; otherwise
                // ServiceRows and ApproverRows keep whatever ConvertTo set.
                if (documentRowsList.Count > 0)
                {
                    documentList[0].ServiceRows = documentRowsList;
                }
                if (documentApproverRowsList.Count > 0)
                {
                    documentList[0].ApproverRows = documentApproverRowsList;
                }
            }
            catch (Exception)
            {
                throw;
            }
            return documentList;
        }

        /// <summary>
        /// Creates a new user-defined invoice record after validating its rows; the approvers come
        /// from the approval template, not from the caller's document.
        /// </summary>
        public List<clsEntity_ReturnMessage> AddInvoice_UDO(clsEntity_APInvoice_UDO _document)
        {
            string dataBase = _document.DBName;
            List<clsEntity_ReturnMessage> _returnList = new List<clsEntity_ReturnMessage>();
            _returnList.Add(new clsEntity_ReturnMessage());

            clsCommonMethodsDAL entCommonMethod = new clsCommonMethodsDAL();
            // The template is looked up by creator and department; with no template the record is
            // refused before any row checks or login take place.
            List<clsEntity_ApprovalList> ApproverList = entCommonMethod.GetApprovalList(_document.U_Creator, _document.U_Department, dataBase);
            if (ApproverList.Count == 0)
            {
                _returnList[0].ReturnType = false;
                _returnList[0].ReturnMessage_Description = "Please define approval template against book keeper";
                return _returnList;
            }

            #region Validation
            // ServiceRows must not be null; each row needs a description and an account, and the
            // first failure returns a message with a 1-based row number.
            for (int i = 0; i < _document.ServiceRows.Count; i++)
            {
                if (string.IsNullOrEmpty(_document.ServiceRows[i].U_Dscription))
                {
                    _returnList[0].ReturnType = false;
                    // Adding 1 turns the zero-based index into the row number the user sees, e.g.
                    // index 0 is reported as Row: 1.
                    _returnList[0].ReturnMessage_Description = "Description is mandatory for Row: " + (i + 1);
                    return _returnList;
                }
                if (string.IsNullOrEmpty(_document.ServiceRows[i].U_Account))
                {
                    _returnList[0].ReturnType = false;
                    _returnList[0].ReturnMessage_Description = "Account is mandatory for Row: " + (i + 1);
                    return _returnList;
                }
                #region Row Calculation
                double U_TaxAmount = _document.ServiceRows[i].U_TaxAmount;
                double U_LineTotal = _document.ServiceRows[i].U_LineTotal;
                string U_TaxCode = _document.ServiceRows[i].U_TaxCode;
                // Reads the rate of the row's tax code from "OVTG"; one database round trip is
                // made per row.
                string rate = GetRecord("SELECT \"Rate\" FROM \"" + EscapeIdentifier(dataBase) + "\".OVTG WHERE \"Code\" = '" + EscapeValue(U_TaxCode) + "'");
                // An empty result, e.g. an unknown code, counts as 0; any other text must parse as
                // a number or double.Parse throws.
                double taxRate = rate == string.Empty ? 0.00 : double.Parse(rate);
                // Rate is a percentage, e.g. a line total of 200 at rate 15 gives 200 * 15 / 100 =
                // 30.00, rounded to two decimals.
                double taxAmount = Math.Round((U_LineTotal * taxRate) / 100, 2);
                #endregion
            }
            #endregion

            ServiceLayer sap = new ServiceLayer();
            // The returned string is used as the session only when it is non-empty and does not
            // contain "error"; anything else is reported as a failed login.
            string B1SESSION = sap.Login(dataBase);
            if (B1SESSION != "" && !B1SESSION.Contains("error"))
            {
                clsEntity_APInvoice_UDO ent = new clsEntity_APInvoice_UDO();
                ent.U_CardCode = _document.U_CardCode;
                ent.U_CardName = _document.U_CardName;
                ent.U_DocDate = _document.U_DocDate;
                ent.U_DueDate = _document.U_DueDate;
                ent.U_TaxDate = _document.U_TaxDate;
                ent.U_CntctCode = _document.U_CntctCode;
                ent.U_NumAtCard = _document.U_NumAtCard;
                ent.U_GroupNum = _document.U_GroupNum;
                ent.U_CostCenter = _document.U_CostCenter;
                ent.U_CostCenter2 = _document.U_CostCenter2;
                ent.U_Department = _document.U_Department;
                ent.U_Comments = _document.U_Comments;
                ent.U_TotBefDi = _document.U_TotBefDi;
                ent.U_DiscSum = _document.U_DiscSum;
                ent.U_Freight = _document.U_Freight;
                ent.U_VatSum = _document.U_VatSum;
                ent.U_DocTotal = _document.U_DocTotal;
                ent.U_DocumentID = _document.U_DocumentID;
                ent.U_AOrigFName = _document.U_AOrigFName;
                ent.U_AFName = _document.U_AFName;
                ent.U_Curr = _document.U_Curr;
                ent.U_Country = _document.U_Country;
                ent.U_Creator = _document.U_Creator;
                // Only the first template entry is used, even when GetApprovalList returns
                // several.
                ent.U_Appr1 = ApproverList[0].U_Appr1;
                ent.U_Appr2 = ApproverList[0].U_Appr2;
                ent.U_Appr3 = ApproverList[0].U_Appr3;
                // Nulls here and on the form flags are dropped by NullValueHandling.Ignore, so the
                // new record starts with every approval status empty and appears in each
                // approver's inbox.
                ent.U_IsAppr1 = null;
                ent.U_IsAppr2 = null;
                ent.U_IsAppr3 = null;

                ent.formOpenByApproval1 = null;
                ent.formOpenByApproval2 = null;
                ent.formOpenByApproval3 = null;
                #region Row
                List<clsEntity_APInvoice_UDO_Rows> entRows = new List<clsEntity_APInvoice_UDO_Rows>();
                for (int i = 0; i < _document.ServiceRows.Count; i++)
                {
                    // Validation above already refused empty descriptions, so every row passes
                    // this test and entRows[i] always refers to the row just added.
                    if (_document.ServiceRows[i].U_Dscription != string.Empty)
                    {
                        entRows.Add(new clsEntity_APInvoice_UDO_Rows());
                        entRows[i].U_Dscription = _document.ServiceRows[i].U_Dscription;
                        entRows[i].U_Account = _document.ServiceRows[i].U_Account;
                        entRows[i].U_TaxCode = _document.ServiceRows[i].U_TaxCode;
                        entRows[i].U_TaxRate = _document.ServiceRows[i].U_TaxRate;
                        entRows[i].U_TaxAmount = _document.ServiceRows[i].U_TaxAmount;
                        entRows[i].U_LineTotal = _document.ServiceRows[i].U_LineTotal;
                    }
                }
                ent.APINVOICE1Collection = entRows;
                #endregion

                // Null properties are left out of the JSON body, so fields the caller did not set
                // are not sent.
                string json = JsonConvert.SerializeObject(ent, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                // POST to the user-defined object's collection creates the record; the session key
                // and body go onto the same ServiceLayer instance used for login.
                sap.endPoint = ConfigManager.GetServiceLayerURL() + "/b1s/v1/APINVOICE";
                sap.patchJSON = json;
                sap.B1SESSION = B1SESSION;
                sap.httpMethod = httpVerb.POST;
                string errMessage = "";
                // postRequest reports success as a bool and hands back the error body through
                // errMessage.
                bool isSAPUpdated = sap.postRequest(out errMessage);
                _returnList[0].ReturnType = isSAPUpdated;
                if (isSAPUpdated == true)
                {
                    var result = JObject.Parse(sap.responseAfterSuccess);
                    _returnList[0].ReturnMessage_Description = "Operation completed successfully";
                }
                else
                {
                    // The error body is unwrapped three times, e.g.
                    // {"error":{"message":{"value":"X"}}} yields "X"; each ToString gives JSON
                    // text that is parsed again, and any other shape throws.
                    JObject oMsgJObject = JsonConvert.DeserializeObject<JObject>(errMessage);
                    string messageDetail = oMsgJObject["error"].ToString();

                    oMsgJObject = JsonConvert.DeserializeObject<JObject>(messageDetail);
                    messageDetail = oMsgJObject["message"].ToString();

                    oMsgJObject = JsonConvert.DeserializeObject<JObject>(messageDetail);
                    messageDetail = oMsgJObject["value"].ToString();
                    _returnList[0].ReturnMessage_Description = "Error occured during process: " + messageDetail;
                }
            }
            else
            {
                _returnList[0].ReturnMessage_Description = "Service layer login failed";
            }
            return _returnList;
        }

        /// <summary>
        /// Records an approver's decision on the user-defined record by PATCH and, when the
        /// approval chain is complete, posts the purchase invoice.
        /// </summary>
        public List<clsEntity_ReturnMessage> UpdateInvoice_UDO(clsEntity_APInvoice_UDO _document)
        {
            string dataBase = _document.DBName;
            List<clsEntity_ReturnMessage> _returnList = new List<clsEntity_ReturnMessage>();
            _returnList.Add(new clsEntity_ReturnMessage());

            if (_document.UserType == "A")
            {
                // && binds tighter than ||, so this fails when the slot the form was opened for
                // (flag exactly true) still has no status; a null flag counts as not opened.
                if (string.IsNullOrEmpty(_document.U_IsAppr1) && _document.formOpenByApproval1 == true ||
                    string.IsNullOrEmpty(_document.U_IsAppr2) && _document.formOpenByApproval2 == true ||
                    string.IsNullOrEmpty(_document.U_IsAppr3) && _document.formOpenByApproval3 == true)
                {
                    _returnList[0].ReturnType = false;
                    _returnList[0].ReturnMessage_Description = "Approval Status is mandatory";
                    return _returnList;
                }
                // Approvers must also give a remark, which is stored in the new approver history
                // row below.
                if (string.IsNullOrEmpty(_document.U_ApprRem))
                {
                    _returnList[0].ReturnType = false;
                    _returnList[0].ReturnMessage_Description = "Approval Remark is mandatory";
                    return _returnList;
                }
            }

            ServiceLayer sap = new ServiceLayer();
            string B1SESSION = sap.Login(dataBase);
            if (B1SESSION != "" && !B1SESSION.Contains("error"))
            {
                // Only these header fields and the two row collections are sent; unset values are
                // dropped from the JSON, so the PATCH carries just what is listed here.
                clsEntity_APInvoice_UDO ent = new clsEntity_APInvoice_UDO();
                ent.DocEntry = _document.DocEntry;
                ent.U_DocDate = _document.U_DocDate;
                ent.U_TaxDate = _document.U_TaxDate;
                ent.U_DueDate = _document.U_DueDate;
                ent.U_IsAppr1 = _document.U_IsAppr1;
                ent.U_IsAppr2 = _document.U_IsAppr2;
                ent.U_IsAppr3 = _document.U_IsAppr3;
                ent.U_TotBefDi = _document.U_TotBefDi;
                ent.U_DiscSum = _document.U_DiscSum;
                ent.U_Freight = _document.U_Freight;
                ent.U_VatSum = _document.U_VatSum;
                ent.U_DocTotal = _document.U_DocTotal;

                #region Row
                string status = string.Empty;
                // The status to log is taken from the first slot whose approver equals UpdatedBy;
                // with no match it stays empty.
                if (_document.UpdatedBy == _document.U_Appr1)
                {
                    status = _document.U_IsAppr1;
                }
                else if (_document.UpdatedBy == _document.U_Appr2)
                {
                    status = _document.U_IsAppr2;
                }
                else if (_document.UpdatedBy == _document.U_Appr3)
                {
                    status = _document.U_IsAppr3;
                }
                // The list starts with one spare entry and the loop adds one per existing row, so
                // it ends with ApproverRows.Count + 1 entries; ApproverRows must not be null.
                List<clsEntity_APInvoice_UDO_Approver_Rows> entrows = new List<clsEntity_APInvoice_UDO_Approver_Rows>();
                entrows.Add(new clsEntity_APInvoice_UDO_Approver_Rows());
                int i = 0;
                for (i = 0; i < _document.ApproverRows.Count; i++)
                {
                    entrows.Add(new clsEntity_APInvoice_UDO_Approver_Rows());
                    entrows[i].U_Appr = _document.ApproverRows[i].U_Appr;
                    entrows[i].U_ApprRem = _document.ApproverRows[i].U_ApprRem;
                    entrows[i].U_ApprStat = _document.ApproverRows[i].U_ApprStat;
                }
                // After the loop i equals ApproverRows.Count, the spare last entry, e.g. with 2
                // existing rows the new decision goes into entrows[2].
                entrows[i].U_Appr = _document.UpdatedBy;
                entrows[i].U_ApprRem = _document.U_ApprRem;
                entrows[i].U_ApprStat = status;

                List<clsEntity_APInvoice_UDO_Rows> rows = new List<clsEntity_APInvoice_UDO_Rows>();
                // Rows whose description is exactly empty are skipped, and rows[rows.Count - 1]
                // always addresses the row just added even after a skip.
                for (i = 0; i < _document.ServiceRows.Count; i++)
                {
                    if (_document.ServiceRows[i].U_Dscription != string.Empty)
                    {
                        rows.Add(new clsEntity_APInvoice_UDO_Rows());
                        rows[rows.Count - 1].U_Dscription = _document.ServiceRows[i].U_Dscription;
                        rows[rows.Count - 1].U_Account = _document.ServiceRows[i].U_Account;
                        rows[rows.Count - 1].U_TaxCode = _document.ServiceRows[i].U_TaxCode;
                        rows[rows.Count - 1].U_TaxRate = _document.ServiceRows[i].U_TaxRate;
                        rows[rows.Count - 1].U_TaxAmount = _document.ServiceRows[i].U_TaxAmount;
                        rows[rows.Count - 1].U_LineTotal = _document.ServiceRows[i].U_LineTotal;
                    }
                }
                ent.APINVOICE1Collection = rows;
                ent.APINVOICE2Collection = entrows;
                #endregion

                // The whole service row and approver row collections are sent each time, not only
                // the new approver entry.
                string json = JsonConvert.SerializeObject(ent, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

                // The key in parentheses addresses a single record, e.g. DocEntry 15 gives
                // ".../APINVOICE(15)".
                sap.endPoint = ConfigManager.GetServiceLayerURL() + "/b1s/v1/APINVOICE(" + _document.DocEntry + ")";
                sap.patchJSON = json;
                sap.B1SESSION = B1SESSION;
                sap.httpMethod = httpVerb.PATCH;
                string errMessage = "";
                bool isSAPUpdated = sap.patchRequest(out errMessage);
                _returnList[0].ReturnType = isSAPUpdated;
                if (isSAPUpdated == true)
                {
                    _returnList[0].ReturnMessage_Description = "Operation completed successfully";

                    // First completion case: approver 1 said "Y" and no second or third approver
                    // is set, so the invoice is posted now.
                    if (_document.U_IsAppr1 == "Y" && string.IsNullOrEmpty(_document.U_Appr2) && string.IsNullOrEmpty(_document.U_Appr3))
                    {
                        // The result list is replaced by AddInvoice's result, so the caller sees
                        // the posting outcome rather than the PATCH message; the existing session
                        // is reused.
                        _returnList = AddInvoice(_document, B1SESSION);
                        if (!_returnList[0].ReturnType)
                        {
                            // If posting fails, the status just written is cleared with direct
                            // SQL, so the record matches the inbox test "U_IsAppr1 IS NULL" again
                            // and can be re-approved.
                            GetRecord("UPDATE \"" + EscapeIdentifier(dataBase) + "\".\"@APINVOICE\" SET \"U_IsAppr1\" = NULL WHERE \"DocEntry\" = '" + EscapeValue(_document.DocEntry) + "'");
                        }
                    }
                    else if (_document.U_IsAppr1 == "Y" && _document.U_IsAppr2 == "Y" && string.IsNullOrEmpty(_document.U_Appr3))
                    {
                        // Second completion case: approvers 1 and 2 said "Y" and there is no third
                        // approver.
                        _returnList = AddInvoice(_document, B1SESSION);
                        if (!_returnList[0].ReturnType)
                        {
                            // A failed post clears approver 2's status, sending the record back to
                            // that approver's inbox.
                            GetRecord("UPDATE \"" + EscapeIdentifier(dataBase) + "\".\"@APINVOICE\" SET \"U_IsAppr2\" = NULL WHERE \"DocEntry\" = '" + EscapeValue(_document.DocEntry) + "'");
                        }
                    }
                    else if (_document.U_IsAppr1 == "Y" && _document.U_IsAppr2 == "Y" && _document.U_IsAppr3 == "Y")
                    {
                        // Third case: all three approvers said "Y"; a failed post below clears
                        // approver 3's status.
                        _returnList = AddInvoice(_document, B1SESSION);
                        if (!_returnList[0].ReturnType)
                        {
                            GetRecord("UPDATE \"" + EscapeIdentifier(dataBase) + "\".\"@APINVOICE\" SET \"U_IsAppr3\" = NULL WHERE \"DocEntry\" = '" + EscapeValue(_document.DocEntry) + "'");
                        }
                    }
                }
                else
                {
                    JObject oMsgJObject = JsonConvert.DeserializeObject<JObject>(errMessage);
                    string messageDetail = oMsgJObject["error"].ToString();

                    oMsgJObject = JsonConvert.DeserializeObject<JObject>(messageDetail);
                    messageDetail = oMsgJObject["message"].ToString();

                    oMsgJObject = JsonConvert.DeserializeObject<JObject>(messageDetail);
                    messageDetail = oMsgJObject["value"].ToString();
                    _returnList[0].ReturnMessage_Description = "Error occured during process: " + messageDetail;
                }
            }
            else
            {
                _returnList[0].ReturnMessage_Description = "Service layer login failed";
            }
            return _returnList;
        }

        /// <summary>
        /// Posts a service-type purchase invoice built from the user-defined record and, on
        /// success, stores the new key back on that record; the caller must pass a live session
        /// key.
        /// </summary>
        public List<clsEntity_ReturnMessage> AddInvoice(clsEntity_APInvoice_UDO _document, string B1SESSION)
        {
            string dataBase = _document.DBName;
            List<clsEntity_ReturnMessage> _returnList = new List<clsEntity_ReturnMessage>();
            _returnList.Add(new clsEntity_ReturnMessage());

            ServiceLayer sap = new ServiceLayer();
            clsEntity_APInvoice ent = new clsEntity_APInvoice();
            // Service type means lines carry an account and description instead of an item code.
            ent.DocType = "dDocument_Service";
            ent.CardCode = _document.U_CardCode;
            ent.CardName = _document.U_CardName;
            ent.DocDate = _document.U_DocDate;
            ent.DocDueDate = _document.U_DueDate;
            ent.TaxDate = _document.U_TaxDate;
            ent.CntctCode = _document.U_CntctCode;
            ent.NumAtCard = _document.U_NumAtCard;
            ent.GroupNum = _document.U_GroupNum;
            ent.Comments = _document.U_Comments;

            #region Row
            List<clsEntity_APInvoice_Rows> entRows = new List<clsEntity_APInvoice_Rows>();
            for (int i = 0; i < _document.ServiceRows.Count; i++)
            {
                // Rows with an empty description are left out; the others are appended and filled
                // through entRows.Count - 1.
                if (_document.ServiceRows[i].U_Dscription != string.Empty)
                {
                    entRows.Add(new clsEntity_APInvoice_Rows());
                    entRows[entRows.Count - 1].AccountCode = _document.ServiceRows[i].U_Account;
                    entRows[entRows.Count - 1].ItemDescription = _document.ServiceRows[i].U_Dscription;
                    entRows[entRows.Count - 1].VatGroup = _document.ServiceRows[i].U_TaxCode;
                    entRows[entRows.Count - 1].NetTaxAmount = _document.ServiceRows[i].U_TaxAmount;
                    entRows[entRows.Count - 1].LineTotal = _document.ServiceRows[i].U_LineTotal;
                }
            }
            ent.DocumentLines = entRows;
            #endregion

            string json = JsonConvert.SerializeObject(ent, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });

            // A separate ServiceLayer instance is used, but no login is made here; it relies on
            // the B1SESSION argument.
            sap.endPoint = ConfigManager.GetServiceLayerURL() + "/b1s/v1/PurchaseInvoices";
            sap.patchJSON = json;
            sap.B1SESSION = B1SESSION;
            sap.httpMethod = httpVerb.POST;
            string errMessage = "";
            bool isSAPUpdated = sap.postRequest(out errMessage);
            _returnList[0].ReturnType = isSAPUpdated;
            if (isSAPUpdated == true)
            {
                // The response body of the created invoice is parsed to read its "DocEntry".
                var result = JObject.Parse(sap.responseAfterSuccess);
                _returnList[0].ReturnMessage_Description = "Operation completed successfully";
                sbQuery = new StringBuilder();
                sbQuery.Append(" UPDATE T0  ");
                // Writing the new key into "U_SAPDocEn" moves the record out of every processed
                // list and into the archived lists above.
                sbQuery.Append(" SET T0.\"U_SAPDocEn\" = '" + EscapeValue(result["DocEntry"]) + "'  ");
                sbQuery.Append(" FROM \"" + EscapeIdentifier(dataBase) + "\".\"@APINVOICE\" T0 ");
                sbQuery.Append(" WHERE T0.\"DocEntry\" = '" + EscapeValue(_document.DocEntry) + "'  ");
                GetRecord(sbQuery.ToString());
            }
            else
            {
                // Same three-level unwrapping of the error body as in AddInvoice_UDO; nothing is
                // written back to the record on failure.
                JObject oMsgJObject = JsonConvert.DeserializeObject<JObject>(errMessage);
                string messageDetail = oMsgJObject["error"].ToString();

                oMsgJObject = JsonConvert.DeserializeObject<JObject>(messageDetail);
                messageDetail = oMsgJObject["message"].ToString();

                oMsgJObject = JsonConvert.DeserializeObject<JObject>(messageDetail);
                messageDetail = oMsgJObject["value"].ToString();
                _returnList[0].ReturnMessage_Description = "Error occured during process: " + messageDetail;
            }
            return _returnList;
        }

    }
}
