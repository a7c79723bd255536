using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PDFScannerCore.Entity;

namespace PDFScannerCore.Helpers
{
    public enum httpVerb
    {
        GET,
        POST,
        PATCH
    }

    /// <summary>
    /// Client for the SAP Business One Service Layer. Set endPoint, B1SESSION, httpMethod and, for POST and
    /// PATCH, patchJSON, then send. Failed calls hand back the Service Layer's error body.
    /// </summary>
    public class ServiceLayer
    {
        private static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false });

        public string endPoint { get; set; }
        public string B1SESSION { get; set; }
        public httpVerb httpMethod { get; set; }
        public string patchJSON { get; set; }
        public string responseAfterSuccess { get; set; }

        /// <summary>
        /// Logs in to the company dbName with the configured user and the company's password. Returns the
        /// session id, or on failure a text that contains "error".
        /// </summary>
        public string Login(string dbName)
        {
            try
            {
                clsEntity_Login_ServiceLayer login = new clsEntity_Login_ServiceLayer();
                login.UserName = ConfigManager.GetSAPUserCode();
                login.Password = new clsCommonMethodsDAL().GetSAPUserPassword(dbName);
                login.CompanyDB = dbName;

                endPoint = ConfigManager.GetServiceLayerURL() + "/b1s/v1/Login";
                httpMethod = httpVerb.POST;
                patchJSON = JsonConvert.SerializeObject(login);
                string response;
                if (!postRequest(out response))
                {
                    return response;
                }
                return JObject.Parse(response)["SessionId"].ToString();
            }
            catch (Exception ex)
            {
                return "error: " + ex.Message;
            }
        }

        public bool getRequest(out string response)
        {
            return Send(false, out response);
        }

        public bool postRequest(out string response)
        {
            return Send(false, out response);
        }

        /// <summary>
        /// Collections sent replace the document's rows instead of being added to them.
        /// </summary>
        public bool patchRequest(out string response)
        {
            return Send(true, out response);
        }

        private bool Send(bool replaceCollections, out string response)
        {
            HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(httpMethod.ToString()), endPoint);
            if (!string.IsNullOrEmpty(B1SESSION))
            {
                request.Headers.Add("Cookie", "B1SESSION=" + B1SESSION);
            }
            if (replaceCollections)
            {
                request.Headers.Add("B1S-ReplaceCollectionsOnPatch", "true");
            }
            if (httpMethod != httpVerb.GET)
            {
                request.Content = new StringContent(patchJSON ?? "", Encoding.UTF8, "application/json");
            }
            using (HttpResponseMessage reply = client.Send(request))
            {
                response = reply.Content.ReadAsStringAsync().Result;
                if (reply.IsSuccessStatusCode)
                {
                    responseAfterSuccess = response;
                    return true;
                }
                return false;
            }
        }
    }
}
