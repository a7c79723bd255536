/*
 * Exercises the drop-down and lookup endpoints of the common-methods controller, plus two
 * data-access classes that are called directly. The database-backed lists are compared as sorted
 * values through Values, while the payment-term and cost-center lists from the service layer are
 * compared in the order they arrive. Two tests cover failure: a direct data-access call against an
 * unknown database must throw a DbException, and a company whose service-layer login fails must
 * answer 200 with an empty body.
 */
using System.Data.Common;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PDFScannerCore.Tests
{
    public class CommonMethodsTests : IClassFixture<ProductionFactory>
    {
        private readonly HttpClient client;

        public CommonMethodsTests(ProductionFactory factory)
        {
            client = factory.CreateClient();
        }

        /// <summary>
        /// Pulls one field from every entry as a string and sorts the results, so assertions don't
        /// depend on response order; a missing field yields null, which the default comparer sorts
        /// first.
        /// </summary>
        private static string[] Values(JArray list, string name)
        {
            return list.Select(entry => (string)entry[name]).OrderBy(value => value).ToArray();
        }

        [Fact]
        public async Task AccountDepartmentAndCurrencyListsComeFromTheCompany()
        {
            JArray accounts = await client.GetList("api/CommonMethods/Account_DropDownValues?dbName=COMPANY_A");
            JArray departments = await client.GetList("api/CommonMethods/Department_DropDownValues?dbName=COMPANY_A");
            JArray currencies = await client.GetList("api/CommonMethods/Currency_DropDownValues?dbName=COMPANY_A");

            Assert.Equal(new[] { "600100", "600200", "600300" }, Values(accounts, "acctCode"));
            Assert.Contains(accounts, a => (string)a["acctName"] == "Office Supplies");
            Assert.Equal(new[] { "Finance", "IT" }, Values(departments, "name"));
            Assert.Equal(new[] { "AUD", "EUR", "USD" }, Values(currencies, "currCode"));
        }

        [Fact]
        public async Task BusinessPartnersAreOfTheCardTypeAsked()
        {
            JArray suppliers = await client.GetList("api/CommonMethods/BP_DropDownValues?cardType=S&dbName=COMPANY_A");
            JArray customers = await client.GetList("api/CommonMethods/BP_DropDownValues?cardType=C&dbName=COMPANY_A");

            Assert.Equal(new[] { "S1000", "S2000" }, Values(suppliers, "cardCode"));
            Assert.Equal(new[] { "C1000" }, Values(customers, "cardCode"));
        }

        [Fact]
        public async Task TaxCodesAreTheInputCategoryOnly()
        {
            JArray taxCodes = await client.GetList("api/CommonMethods/TaxCode_DropDownValues?dbName=COMPANY_A");

            // Only input codes are expected: an output code such as O10 exists, as the details
            // test below shows, yet it must not appear in this list.
            Assert.Equal(new[] { "I0", "I10" }, Values(taxCodes, "code"));
        }

        [Fact]
        public async Task TaxCodeDetailsGiveTheRateAndNothingForAnUnknownCode()
        {
            JToken taxCode = Assert.Single(await client.GetList("api/CommonMethods/TaxCode_GetDetails?taxcode=O10&dbName=COMPANY_A"));

            Assert.Equal("Output 10%", (string)taxCode["name"]);
            // The rate is read as a string and parsed with the invariant culture, so a decimal
            // point parses the same on any machine, and 10, 10.0 and 10.00 all compare equal to
            // 10m.
            Assert.Equal(10m, decimal.Parse((string)taxCode["rate"], System.Globalization.CultureInfo.InvariantCulture));
            // An unknown tax code answers with an empty array rather than an error.
            Assert.Empty(await client.GetList("api/CommonMethods/TaxCode_GetDetails?taxcode=XX&dbName=COMPANY_A"));
        }

        [Fact]
        public void AQueryOnAnUnknownCompanyDatabaseThrowsItsDatabaseError()
        {
            // These call the data-access classes directly rather than over HTTP, so the database
            // error reaches the test instead of becoming a 500 page; ThrowsAny accepts whatever
            // DbException subclass the provider throws.
            Assert.ThrowsAny<DbException>(() => new clsCommonMethodsDAL().Account_DropDownValues("NOPE"));
            Assert.ThrowsAny<DbException>(() => new clsCommonMethodsDAL().TaxCode_GetDetails("I10", "NOPE"));
            Assert.ThrowsAny<DbException>(() => new clsAccountDAL().GetCompanyName("NOPE"));
        }

        [Fact]
        public async Task PaymentTermsAndCostCentersComeThroughTheServiceLayer()
        {
            JArray terms = await client.GetList("api/CommonMethods/PaymentTerms_DropDownValues?dbName=COMPANY_A");
            JArray centers = await client.GetList("api/CommonMethods/CostCenter_DropDownValues?dbName=COMPANY_B");

            // Nothing is sorted here: the terms must come back in group-number order and the cost
            // centers in code order, so a change in ordering fails the test.
            Assert.Equal(new[] { "1:Net 30", "2:Net 60", "3:Cash on delivery" },
                terms.Select(t => t["groupNumber"] + ":" + t["paymentTermsGroupName"]));
            Assert.Equal(new[] { "ADM:Administration:1", "NORTH:North region:2", "SAL:Sales:1" },
                centers.Select(c => c["centerCode"] + ":" + c["centerName"] + ":" + c["inWhichDimension"]));
        }

        [Fact]
        public async Task ACompanyWhoseServiceLayerLoginFailsGivesNoList()
        {
            // GetAsync is used instead of GetList because JArray.Parse would throw on the empty
            // body this case returns.
            HttpResponseMessage response = await client.GetAsync("api/CommonMethods/PaymentTerms_DropDownValues?dbName=COMPANY_C");

            response.EnsureSuccessStatusCode();
            // A failed service-layer login must yield a success status with an empty body, not an
            // empty array and not an error status.
            Assert.Equal("", await response.Content.ReadAsStringAsync());
        }
    }
}
