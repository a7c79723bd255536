/*
 * Describes one business partner returned by BP_DropDownValues. It has string header fields, two
 * integer fields, and nested address and contact lists.
 */
using System.Collections.Generic;

namespace PDFScannerCore.Entity
{
    public class clsEntity_BPMaster
    {
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public string BPGroup { get; set; }
        /// <summary>
        /// Stored as a string, while clsEntity_ContactPersonMaster.CntctCode is an int, so matching
        /// the two needs a conversion.
        /// </summary>
        public string DefaultContactPersonID { get; set; }
        public string DefaultVatCode { get; set; }
        public string BillToDef { get; set; }
        public string ShipToDef { get; set; }
        public string SlpCode { get; set; }
        public string InActive { get; set; }
        public int UserSign { get; set; }
        public int TotalRowsCount { get; set; }
        public string GSTRegnNo { get; set; }
        public string GroupNum { get; set; }

        /// <summary>
        /// Both nested lists stay null until assigned.
        /// </summary>
        public List<clsEntity_BPMaster_AddressRows> Address_Rows { get; set; }
        public List<clsEntity_ContactPersonMaster> ContactEmployees { get; set; }

    }
}
