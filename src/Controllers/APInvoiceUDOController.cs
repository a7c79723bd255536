/*
 * Serves the invoice API under api/APInvoiceUDO. Every action hands its query values or JSON body
 * straight to clsAPInvoiceUDODAL and returns that call's result unchanged, so all checks and data
 * access happen in the DAL. The GET actions return lists of clsEntity_APInvoice_UDO for a user
 * code in company dbName, split into bookkeeper and approver views, plus the details of one
 * document by docEntry. The two POST actions add or update a document and report the outcome as
 * clsEntity_ReturnMessage entries.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PDFScannerCore.Entity;
using System.Collections.Generic;

namespace PDFScannerCore.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class APInvoiceUDOController : ControllerBase
    {
        /// <summary>
        /// Created in the constructor. ASP.NET Core builds a new controller for each request by
        /// default, so no DAL state carries over from one request to the next.
        /// </summary>
        clsAPInvoiceUDODAL _clsAPInvoiceUDODAL;

        public APInvoiceUDOController()
        {
            _clsAPInvoiceUDODAL = new clsAPInvoiceUDODAL();
        }

        [HttpGet]
        [Route("GetBookKeeper_ProcessedDocuments")]
        public List<clsEntity_APInvoice_UDO> GetBookKeeper_ProcessedDocuments(string userCode, string dbName)
        {
            return _clsAPInvoiceUDODAL.GetBookKeeper_ProcessedDocuments(userCode, dbName);
        }

        [HttpGet]
        [Route("GetBookKeeper_ArchivedDocuments")]
        public List<clsEntity_APInvoice_UDO> GetBookKeeper_ArchivedDocuments(string userCode, string dbName)
        {
            return _clsAPInvoiceUDODAL.GetBookKeeper_ArchivedDocuments(userCode, dbName);
        }

        [HttpGet]
        [Route("GetApprover_InboxDocuments")]
        public List<clsEntity_APInvoice_UDO> GetApprover_InboxDocuments(string userCode, string dbName)
        {
            return _clsAPInvoiceUDODAL.GetApprover_InboxDocuments(userCode, dbName);
        }

        [HttpGet]
        [Route("GetApprover_ProcessedDocuments")]
        public List<clsEntity_APInvoice_UDO> GetApprover_ProcessedDocuments(string userCode, string dbName)
        {
            return _clsAPInvoiceUDODAL.GetApprover_ProcessedDocuments(userCode, dbName);
        }

        [HttpGet]
        [Route("GetApprover_ArchivedDocuments")]
        public List<clsEntity_APInvoice_UDO> GetApprover_ArchivedDocuments(string userCode, string dbName)
        {
            return _clsAPInvoiceUDODAL.GetApprover_ArchivedDocuments(userCode, dbName);
        }

        [HttpGet]
        [Route("Get_APInvoiceUDO_Details")]
        public List<clsEntity_APInvoice_UDO> Get_APInvoiceUDO_Details(string docEntry, string isUDO, string dbName)
        {
            return _clsAPInvoiceUDODAL.Get_APInvoiceUDO_Details(docEntry, isUDO, dbName);
        }

        [HttpPost]
        [Route("AddInvoice_UDO")]
        public List<clsEntity_ReturnMessage> AddInvoice_UDO(clsEntity_APInvoice_UDO _document)
        {
            return _clsAPInvoiceUDODAL.AddInvoice_UDO(_document);
        }

        [HttpPost]
        [Route("UpdateInvoice_UDO")]
        public List<clsEntity_ReturnMessage> UpdateInvoice_UDO(clsEntity_APInvoice_UDO _document)
        {
            return _clsAPInvoiceUDODAL.UpdateInvoice_UDO(_document);
        }
    }
}
