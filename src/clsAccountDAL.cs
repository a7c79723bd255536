/*
 * Reads company and login data from SAP HANA by building SQL text and passing it to the inherited
 * query helpers. Each method rebuilds the shared sbQuery builder and puts the configured database
 * name in as the schema. User input goes through EscapeSql into quoted literals. Rows are then
 * mapped with ConvertTo, or a single value is taken with GetRecord. ValidateLogin and
 * Get_LoginDetails work in two steps: the first query, against the configured database, yields a
 * type name, and the second query reads the employee row from the schema with that name.
 */
using PDFScannerCore.Entity;
using Sap.Data.Hana;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace PDFScannerCore
{
    public class clsAccountDAL : clsHanaDataAccess
    {
        /// <summary>
        /// Each method replaces this with a new builder before appending, so text from an earlier
        /// call never carries into the next query.
        /// </summary>
        private StringBuilder sbQuery = new StringBuilder();

        /// <summary>
        /// Doubles every single quote so the value stays inside its '...' literal; for example,
        /// O'Neil becomes O''Neil. A null input returns null, which string concatenation then
        /// renders as empty text.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value?.Replace("'", "''");
        }

        public List<clsEntity_CompanyMaster> GetCompanyValues_BasedOnCode(string code)
        {
            List<clsEntity_CompanyMaster> companyValues=new List<clsEntity_CompanyMaster>();
            sbQuery = new StringBuilder();
            // Joins the employee to their role rows and each role to its type row. Returns every
            // role ID with its type name for the employee whose Code matches exactly, with no
            // UPPER here unlike the login queries.
            sbQuery.Append("SELECT T1.\"roleID\" AS \"CompanyID\",T2.\"name\" AS \"CompanyName\" FROM \"" + ConfigManager.GetSAPDatabase() + "\".OHEM T0 ");
            sbQuery.Append(" INNER JOIN \"" + ConfigManager.GetSAPDatabase() + "\".HEM6 T1 ON T0.\"empID\" = T1.\"empID\" ");
            sbQuery.Append(" INNER JOIN \"" + ConfigManager.GetSAPDatabase() + "\".OHTY T2 ON  T1.\"roleID\" = T2.\"typeID\" ");
            sbQuery.Append(" WHERE T0.\"Code\" = '" + EscapeSql(code) + "' ");
            
            using (DataTable m_dtDataTable = FillDatatable(sbQuery.ToString(), OpenConnection()))
                companyValues = ConvertTo<clsEntity_CompanyMaster>(m_dtDataTable);

            return companyValues;

        }


        public string ValidateLogin(string userCode, string password,string dbid)
        {
            
            string DBName = ConfigManager.GetSAPDatabase();

            sbQuery = new StringBuilder();
            sbQuery.Append(" SELECT T3.\"name\" AS \"DBName\" FROM " + DBName + ".OHEM T0 ");
            sbQuery.Append(" INNER JOIN " + DBName + ".HEM6 T1 ON T0.\"empID\" = T1.\"empID\" ");
            sbQuery.Append(" INNER JOIN \"" + DBName + "\".OHTY T3 ON T1.\"roleID\" = T3.\"typeID\"  ");
            // The code is compared case-insensitively, but the password is compared exactly, and
            // the role must equal dbid.
            sbQuery.Append(" WHERE UPPER(T0.\"Code\") = UPPER('" + EscapeSql(userCode) + "')  AND T1.\"U_Password\" = '" + EscapeSql(password) + "' AND T1.\"roleID\" = '" + EscapeSql(dbid) + "' ");
            sbQuery.Append(" AND \"Active\" = 'Y'   ");
            string retDBName = GetRecord(sbQuery.ToString());
            string empIDReturn = "";

            // The type name found above is used as a schema name for the empID lookup. Otherwise
            // the method returns the empty string set just above.
            if (retDBName != string.Empty)
            {
                sbQuery = new StringBuilder();
                sbQuery.Append(" SELECT T0.\"empID\" FROM \"" + retDBName + "\".OHEM T0 ");
                sbQuery.Append(" WHERE  UPPER(T0.\"Code\") = UPPER('" + EscapeSql(userCode) + "')  ");

                empIDReturn = GetRecord(sbQuery.ToString());
              
                    
            }

            return empIDReturn;

           

        }        

        public List<clsEntity_Login> Get_LoginDetails(string userCode, string dbID)
        {
            string DBName = ConfigManager.GetSAPDatabase();

            List<clsEntity_Login> login = new List<clsEntity_Login>();
            sbQuery = new StringBuilder();
            sbQuery.Append(" SELECT UPPER(T0.\"Code\") AS \"UserCode\",CONCAT(T0.\"firstName\",CONCAT(' ',T0.\"lastName\")) AS \"UserName\", ");
            sbQuery.Append(" T3.\"name\" AS \"DBName\"  ");
            sbQuery.Append(" FROM \"" + DBName + "\".OHEM T0 ");
            sbQuery.Append(" INNER JOIN \"" + DBName + "\".HEM6 T2  ON T0.\"empID\" = T2.\"empID\" ");
            sbQuery.Append(" INNER JOIN \"" + DBName + "\".OHTY T3 ON T2.\"roleID\" = T3.\"typeID\"  ");
            sbQuery.Append(" WHERE UPPER(T0.\"Code\") = UPPER('" + EscapeSql(userCode) + "')  AND  T2.\"roleID\" = '"+ EscapeSql(dbID) + "' ");
            

            using (DataTable m_dtDataTable = FillDataset(sbQuery.ToString(), OpenConnection()).Tables[0])
            {
                login = ConvertTo<clsEntity_Login>(m_dtDataTable);
                // Only the first mapped row gets a company name, read from OADM in the schema
                // named by its DBName.
                login[0].CompanyName = GetCompanyName(login[0].DBName);
            }
            sbQuery = new StringBuilder();
            // Reads empID and the U_WScanUT value from the schema found in the first query. If no
            // row matches, UserID and UserType keep whatever ConvertTo gave them.
            sbQuery.Append(" SELECT T0.\"empID\", T0.\"U_WScanUT\" AS \"UserType\" FROM \"" + login[0].DBName + "\".OHEM T0 ");
            sbQuery.Append(" WHERE  UPPER(T0.\"Code\") = UPPER('" + EscapeSql(userCode) + "')  ");
            using (DataTable m_dtData = FillDataset(sbQuery.ToString(), OpenConnection()).Tables[0])
            {
                if (m_dtData.Rows.Count >= 1)
                {
                    string uID = m_dtData.Rows[0]["empID"].ToString();
                    login[0].UserID = uID;
                    login[0].UserType = m_dtData.Rows[0]["UserType"].ToString();
                }

            }

            return login;

        }

        public string GetCompanyName(string dbname)
        {
            sbQuery = new StringBuilder();
            // dbname is placed inside the double-quoted identifier as given, without EscapeSql.
            sbQuery.Append(" SELECT T0.\"CompnyName\" FROM \"" + dbname + "\".OADM T0 ");

            string retCompanyName = GetRecord(sbQuery.ToString());

            return retCompanyName;

        }

        
    }



}
