/*
 * Row returned by GetCompanyValues_BasedOnCode: an integer company id plus three string fields.
 */
namespace PDFScannerCore.Entity
{
    public class clsEntity_CompanyMaster
    {
        public int CompanyID { get; set; }
        public string CompanyName { get; set; }
        public string roleID { get; set; }
        public string name { get; set; }
    }
}
