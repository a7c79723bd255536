/*
 * Checks what the Production pipeline serves outside the JSON endpoints. A database error thrown
 * by an action ends as a 500 HTML error page that shows a request id, and the root URL serves a
 * page titled with the application name.
 */
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;

namespace PDFScannerCore.Tests
{
    public class ErrorPageTests : IClassFixture<ProductionFactory>
    {
        private readonly HttpClient client;

        public ErrorPageTests(ProductionFactory factory)
        {
            client = factory.CreateClient();
        }

        [Fact]
        public async Task AnUnhandledErrorShowsTheErrorPageWithItsRequestId()
        {
            // An unknown company database makes the action throw, and the error is left to the
            // Production error handling that renders the page checked below.
            HttpResponseMessage response = await client.GetAsync("api/CommonMethods/Account_DropDownValues?dbName=NO_SUCH_COMPANY");
            string page = await response.Content.ReadAsStringAsync();

            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("An error occurred while processing your request.", page);
            // The pattern only requires a non-empty id with no '<' in it, because the id differs
            // on every request.
            Assert.Matches("Request ID:</strong> <code>[^<]+</code>", page);
        }

        [Fact]
        public async Task TheStartPageIsTheClientPlaceholder()
        {
            HttpResponseMessage response = await client.GetAsync("/");

            response.EnsureSuccessStatusCode();
            Assert.Contains("<title>PDFScannerCore</title>", await response.Content.ReadAsStringAsync());
        }
    }
}
