/*
 * GET api/BusinessPartner/GetBPDetails passes cardcode and dbName to a clsBusinessPartnerDAL
 * created for each call and returns its clsEntity_BPMaster list unchanged.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using PDFScannerCore.Entity;
using System.Collections.Generic;

namespace PDFScannerCore.Controllers
{
    [Route("api/[controller]")]
    [ApiController]
    public class BusinessPartnerController : ControllerBase
    {
        [HttpGet]
        [Route("GetBPDetails")]
        public List<clsEntity_BPMaster> GetBPDetails(string cardcode, string dbName)
        {
            clsBusinessPartnerDAL clsBusinessPartnerDAL = new clsBusinessPartnerDAL();
            return clsBusinessPartnerDAL.GetBPDetails(cardcode, dbName);
        }
    }
}
