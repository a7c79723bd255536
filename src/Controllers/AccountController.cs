/*
 * Exposes two endpoints under api/Account, and each request gets a fresh clsAccountDAL. A GET
 * returns company rows for a code. A POST login checks the credentials and, on success, returns
 * the user's details. Login answers with a list in both branches, so the client reads one shape
 * whether or not the login succeeds.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PDFScannerCore.Entity;
using System.Collections.Generic;

namespace PDFScannerCore.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class AccountController : ControllerBase
    {
        [HttpGet]
        [Route("GetCompanyValues_BasedOnCode")]
        public List<clsEntity_CompanyMaster> GetCompanyValues_BasedOnCode(string code)
        {
            clsAccountDAL clsAccountDAL = new clsAccountDAL();
            List<clsEntity_CompanyMaster> CompanyValuesBasedOnCode = new List<clsEntity_CompanyMaster>();
            CompanyValuesBasedOnCode = clsAccountDAL.GetCompanyValues_BasedOnCode(code);
            return CompanyValuesBasedOnCode;
        }

        [HttpPost]
        [Route("Login")]
        public List<clsEntity_Login> Login(clsEntity_Login loginFormData)
        {
            clsAccountDAL clsAccountDAL = new clsAccountDAL();
            List<clsEntity_Login> LoginDetails = new List<clsEntity_Login>();
            // Only an empty string from ValidateLogin counts as a failed login. Any value other
            // than the empty string lets the details lookup run.
            string AuthenticatedUser = clsAccountDAL.ValidateLogin(loginFormData.UserCode, loginFormData.Password, loginFormData.DBID);
            if (AuthenticatedUser == "")
            {
                LoginDetails.Add(new clsEntity_Login { ReturnType = false, ReturnMessage = "Wrong credentials / Inactive user/ User does not exist in selected company" });
            }
            else
            {
                // Details are fetched by user code and database id alone, because the password was
                // already checked above. Only the first returned row is flagged as successful.
                LoginDetails = clsAccountDAL.Get_LoginDetails(loginFormData.UserCode, loginFormData.DBID);
                LoginDetails[0].ReturnType = true;
            }
            return LoginDetails;
        }


    }
}
