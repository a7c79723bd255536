/*
 * Serves the lookup lists behind form drop-downs as GET endpoints under api/CommonMethods, for
 * example api/CommonMethods/Currency_DropDownValues?dbName=X. Every action passes its query-string
 * arguments unchanged to the matching method on one clsCommonMethodsDAL. It then returns that
 * method's list as the response body, so database selection and filtering happen entirely in the
 * data layer.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PDFScannerCore.Entity;
using System.Collections.Generic;

namespace PDFScannerCore.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class CommonMethodsController : ControllerBase
    {
        /// <summary>
        /// Created in the constructor, so each controller instance gets its own data-access object.
        /// ASP.NET Core builds a controller per request by default.
        /// </summary>
        clsCommonMethodsDAL _clsCommonMethodsDAL;

        public CommonMethodsController()
        {
            _clsCommonMethodsDAL = new clsCommonMethodsDAL();
        }
        [HttpGet]
        [Route("PaymentTerms_DropDownValues")]
        public List<clsEntity_PaymentTermsMaster> PaymentTerms_DropDownValues(string dbName)
        {
            return _clsCommonMethodsDAL.PaymentTerms_DropDownValues(dbName);
        }

        [HttpGet]
        [Route("Account_DropDownValues")]
        public List<clsEntity_AccountMaster> Account_DropDownValues(string dbName)
        {
            return _clsCommonMethodsDAL.Account_DropDownValues(dbName);
        }

        [HttpGet]
        [Route("BP_DropDownValues")]
        public List<clsEntity_BPMaster> BP_DropDownValues(string cardType, string dbName)
        {
            return _clsCommonMethodsDAL.BP_DropDownValues(cardType, dbName);
        }

        [HttpGet]
        [Route("CostCenter_DropDownValues")]
        public List<clsEntity_CostCenter> CostCenter_DropDownValues(string dbName)
        {
            return _clsCommonMethodsDAL.CostCenter_DropDownValues(dbName);
        }

        [HttpGet]
        [Route("Department_DropDownValues")]
        public List<clsEntity_Department> Department_DropDownValues(string dbName)
        {
            return _clsCommonMethodsDAL.Department_DropDownValues(dbName);
        }

        [HttpGet]
        [Route("TaxCode_DropDownValues")]
        public List<clsEntity_TaxCode> TaxCode_DropDownValues(string dbName)
        {
            return _clsCommonMethodsDAL.TaxCode_DropDownValues(dbName);
        }

        [HttpGet]
        [Route("Currency_DropDownValues")]
        public List<clsEntity_Currency> Currency_DropDownValues(string dbName)
        {
            return _clsCommonMethodsDAL.Currency_DropDownValues(dbName);
        }

        [HttpGet]
        [Route("TaxCode_GetDetails")]
        public List<clsEntity_TaxCode> TaxCode_GetDetails(string taxcode, string dbName)
        {
            return _clsCommonMethodsDAL.TaxCode_GetDetails(taxcode, dbName);
        }
    }
}
