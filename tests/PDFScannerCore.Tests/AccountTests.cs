/*
 * Drives the account endpoints through an in-memory HTTP client: listing a user code's companies,
 * a good login, and refused logins. Every call goes through the Api helpers, so a non-success
 * status or a body that is not a JSON array fails a test before any assertion runs.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PDFScannerCore.Tests
{
    /// <summary>
    /// xUnit builds one ProductionFactory for the whole class and hands it to each test instance,
    /// so every test here shares one host.
    /// </summary>
    public class AccountTests : IClassFixture<ProductionFactory>
    {
        private readonly HttpClient client;

        public AccountTests(ProductionFactory factory)
        {
            client = factory.CreateClient();
        }

        [Fact]
        public async Task CompaniesOfAUserCodeAreListedWithIdAndName()
        {
            JArray companies = await client.GetList("api/Account/GetCompanyValues_BasedOnCode?code=BOOK");

            // Entries are folded into "id:name" strings and sorted, so the check ignores the order
            // the API returns them in.
            Assert.Equal(new[] { "1:COMPANY_A", "2:COMPANY_B" },
                companies.Select(c => c["companyID"] + ":" + c["companyName"]).OrderBy(c => c));
            // An unknown user code still answers with a JSON array, just an empty one, not an
            // error status.
            Assert.Empty(await client.GetList("api/Account/GetCompanyValues_BasedOnCode?code=NOBODY"));
        }

        [Fact]
        public async Task LoginWithGoodCredentialsGivesTheUserAndCompany()
        {
            JArray login = await client.PostList("api/Account/Login", new { UserCode = "book", Password = "book123", DBID = "2" });

            // Assert.Single fails unless exactly one entry came back, and it returns that entry;
            // login answers with a one-element array even when it refuses, as the theory below
            // relies on.
            JToken user = Assert.Single(login);
            Assert.True((bool)user["returnType"]);
            Assert.Equal("Bella Keeper", (string)user["userName"]);
            Assert.Equal("COMPANY_B", (string)user["dbName"]);
            Assert.Equal("Company B Ltd", (string)user["companyName"]);
            Assert.Equal("1", (string)user["userID"]);
            Assert.Equal("B", (string)user["userType"]);
        }

        /// <summary>
        /// Each row is one refused case, and each is expected to come back with a success status
        /// and a false returnType, not an HTTP error.
        /// </summary>
        [Theory]
        [InlineData("BOOK", "wrong", "1")]
        [InlineData("GONE", "gone123", "1")]
        [InlineData("APPR2", "appr123", "2")]
        public async Task LoginIsRefusedForWrongPasswordInactiveUserOrOtherCompany(string userCode, string password, string dbID)
        {
            JArray login = await client.PostList("api/Account/Login", new { UserCode = userCode, Password = password, DBID = dbID });

            JToken user = Assert.Single(login);
            Assert.False((bool)user["returnType"]);
            Assert.StartsWith("Wrong credentials", (string)user["returnMessage"]);
        }
    }
}
