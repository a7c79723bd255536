/*
 * Used both ways in AccountController.Login. The posted body supplies UserCode, Password and DBID,
 * and the returned rows carry the user's details along with ReturnType and ReturnMessage.
 */
using System;

namespace PDFScannerCore.Entity
{
    public class clsEntity_Login
    {
        public string UserID { get; set; }
        public string UserName { get; set; }
        public string CompanyName { get; set; }
        public string UserCode { get; set; }
        public string UserType { get; set; }
        public string Password { get; set; }
        public string DBID { get; set; }
        public string InActive { get; set; }
        public string DBName { get; set; }

        public string ReturnMessage { get; set; }
        public Boolean ReturnType { get; set; }
    }
}
