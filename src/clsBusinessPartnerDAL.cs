/*
 * Loads one business partner's header and its contact list from the OCRD and OCPR tables of the
 * schema named by dbName. GetBPDetails runs two parameterized queries, each on a fresh connection
 * from OpenConnection, and maps each result with ConvertTo. It then attaches the contact list to
 * the first header row it got.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Sap.Data.Hana;

namespace PDFScannerCore
{
    public class clsBusinessPartnerDAL : clsHanaDataAccess
    {

        /// <summary>
        /// Rebuilt before each query, so any other call on the same instance overwrites it.
        /// </summary>
        StringBuilder sbQuery = new StringBuilder();
        /// <summary>
        /// Returns the partner rows for cardcode, with contact persons attached to the first entry
        /// only. A failure in either query throws.
        /// </summary>
        public List<Entity.clsEntity_BPMaster> GetBPDetails(string cardcode, string dbName)
        {
            List<Entity.clsEntity_BPMaster> lstBPMasters = new List<Entity.clsEntity_BPMaster>();
            List<Entity.clsEntity_ContactPersonMaster> lstContactPersons = new List<Entity.clsEntity_ContactPersonMaster>();
            try
            {
                try
                {

                    sbQuery = new StringBuilder();
                    sbQuery.Append(" Select T1.\"CardCode\",T1.\"CardName\" ");
                    sbQuery.Append(" ,T2.\"CntctCode\" AS \"DefaultContactPersonID\"");
                    sbQuery.Append(" ,T1.\"SlpCode\",T1.\"GroupNum\"   ");
                    sbQuery.Append(" ,T1.\"ECVatGroup\" \"DefaultVatCode\" ");
                    sbQuery.Append(" from \"" + QuoteIdentifier(dbName) + "\".OCRD T1 ");
                    // The LEFT JOIN keeps the partner when no contact matches. A match needs both
                    // the contact's Name equal to the partner's CntctPrsn and the same CardCode.
                    // With no match, DefaultContactPersonID comes back null and ConvertTo leaves
                    // that property at its default. Two contacts of the partner sharing that name
                    // return the partner twice.
                    sbQuery.Append(" LEFT JOIN \"" + QuoteIdentifier(dbName) + "\".OCPR T2 ON T1.\"CntctPrsn\" = T2.\"Name\" AND T1.\"CardCode\" = T2.\"CardCode\" ");
                    sbQuery.Append(" where T1.\"CardCode\" = ?");
                    string message;
                    // ConvertTo copies the cell values into entities before the using block
                    // disposes the table, so the list stays usable afterwards. A null cardcode is
                    // sent as "".
                    using (var dt = FillDataset_Params(sbQuery.ToString(), CommandType.Text, OpenConnection(), out message, new HanaParameter("cardcode", cardcode ?? "")).Tables[0])
                    {
                        lstBPMasters = ConvertTo<Entity.clsEntity_BPMaster>(dt);

                    }
                }
                catch { throw; }

                try
                {
                    sbQuery = new StringBuilder();
                    // Lists every contact of the partner, whether or not it is the default contact
                    // found by the first query.
                    sbQuery.Append(" Select T1.\"CntctCode\",T1.\"Name\" ");
                    sbQuery.Append(" from \"" + QuoteIdentifier(dbName) + "\".OCPR T1 ");
                    sbQuery.Append(" where T1.\"CardCode\" = ?");
                    string message;
                    using (var dt = FillDataset_Params(sbQuery.ToString(), CommandType.Text, OpenConnection(), out message, new HanaParameter("cardcode", cardcode ?? "")).Tables[0])
                    {
                        lstContactPersons = ConvertTo<Entity.clsEntity_ContactPersonMaster>(dt);

                    }
                }
                catch { throw; }

                // With no partner row, the contacts are dropped and an empty list is returned.
                // With several rows, only index 0 receives them.
                if (lstBPMasters.Count > 0)
                {
                    lstBPMasters[0].ContactEmployees = lstContactPersons;
                }

                return lstBPMasters;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }
    }
}
