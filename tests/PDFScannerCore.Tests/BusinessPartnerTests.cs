/*
 * Checks the partner-details endpoint for one company. A known card code yields a single entry
 * carrying its name, default contact, default VAT code and a nested contact list, and an unknown
 * code yields an empty array.
 */
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PDFScannerCore.Tests
{
    public class BusinessPartnerTests : IClassFixture<ProductionFactory>
    {
        private readonly HttpClient client;

        public BusinessPartnerTests(ProductionFactory factory)
        {
            client = factory.CreateClient();
        }

        [Fact]
        public async Task DetailsGiveThePartnerItsOwnDefaultContactAndAllItsContacts()
        {
            // Mary Paper is a contact of S1000 (code 1) and of C1000 (code 4): S1000's default is its own.
            JToken partner = Assert.Single(await client.GetList("api/BusinessPartner/GetBPDetails?cardcode=S1000&dbName=COMPANY_A"));

            Assert.Equal("Paper World", (string)partner["cardName"]);
            Assert.Equal("1", (string)partner["defaultContactPersonID"]);
            Assert.Equal("I10", (string)partner["defaultVatCode"]);
            // The nested contactEmployees array is flattened to "code:name" and sorted, so only
            // its membership is checked, and a contact also linked to another partner must appear
            // exactly once.
            Assert.Equal(new[] { "1:Mary Paper", "2:Peter Paper" },
                partner["contactEmployees"].Select(c => c["cntctCode"] + ":" + c["name"]).OrderBy(c => c));
        }

        [Fact]
        public async Task AnUnknownCardCodeGivesAnEmptyList()
        {
            // GetList still parses the body, so the endpoint must answer with a 2xx status and the
            // text of an empty JSON array, not an empty body.
            Assert.Empty(await client.GetList("api/BusinessPartner/GetBPDetails?cardcode=NOPE&dbName=COMPANY_A"));
        }
    }
}
