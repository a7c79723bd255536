/*
 * Holds a user name, a password and a company database name as strings.
 */
namespace PDFScannerCore.Entity
{
    public class clsEntity_Login_ServiceLayer
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string CompanyDB { get; set; }
    }
}
