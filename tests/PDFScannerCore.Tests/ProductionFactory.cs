/*
 * Hosts the web program in memory under the Production environment for the test classes, and adds
 * two HttpClient extensions that read a response as a JSON array. GetList fails on a non-success
 * status through GetStringAsync and PostList through EnsureSuccessStatusCode, and both throw if
 * the body is not a JSON array.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace PDFScannerCore.Tests
{
    /// <summary>
    /// The program's own pipeline, in Production as it is run, over the stand-ins that stubs/start.sh started.
    /// </summary>
    public class ProductionFactory : WebApplicationFactory<Program>
    {
        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            // Production is forced so the tests go through the same error handling as a Production
            // run, not the Development setup.
            builder.UseEnvironment("Production");
        }
    }

    public static class Api
    {
        public static async Task<JArray> GetList(this HttpClient client, string url)
        {
            return JArray.Parse(await client.GetStringAsync(url));
        }

        /// <summary>
        /// The body is serialized with Newtonsoft's default settings, so property names are sent as
        /// declared, such as UserCode, not camel-cased.
        /// </summary>
        public static async Task<JArray> PostList(this HttpClient client, string url, object body)
        {
            HttpResponseMessage response = await client.PostAsync(url,
                new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
            return JArray.Parse(await response.Content.ReadAsStringAsync());
        }
    }
}
