/*
 * Drives the invoice workflow of the API over HTTP for company COMPANY_A through a client from
 * ProductionFactory. Bookkeeper BOOK adds a document, approvers decide on it level by level, and
 * the tests follow it through the role lists, its details and, after the last approval, the
 * purchase invoice written to the database. All tests in the class share one fixture and its data,
 * so each test tells its own document apart by a fresh U_DocumentID. Requests send the C# property
 * names, and replies are read with camelCase keys such as u_DocumentID and returnType.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using Npgsql;
using Xunit;

namespace PDFScannerCore.Tests
{
    public class APInvoiceUDOTests : IClassFixture<ProductionFactory>
    {
        /// <summary>
        /// Query for any role list: {0} is the action name and {1} the user code, always in company
        /// COMPANY_A.
        /// </summary>
        private const string List = "api/APInvoiceUDO/{0}?userCode={1}&dbName=COMPANY_A";
        private readonly HttpClient client;
        private readonly string webRootPath;

        public APInvoiceUDOTests(ProductionFactory factory)
        {
            client = factory.CreateClient();
            webRootPath = factory.Services.GetRequiredService<IWebHostEnvironment>().WebRootPath;
        }

        /// <summary>
        /// A bookkeeper's draft for the Finance department (approvers APPR1 and APPR2) with two rows.
        /// </summary>
        private static JObject Draft(string cardCode = "S1000")
        {
            // The totals agree with the rows: 100 + 50 = 150 before tax, tax 10 + 5 = 15, document
            // total 165. U_Department picks the approval template, and the new Guid in
            // U_DocumentID is what Find matches on.
            return JObject.FromObject(new
            {
                DBName = "COMPANY_A", U_CardCode = cardCode, U_CardName = "Paper World", U_DocDate = new DateTime(2026, 12, 1),
                U_DueDate = new DateTime(2026, 12, 31), U_TaxDate = new DateTime(2026, 12, 1), U_CntctCode = "1",
                U_NumAtCard = "INV-77", U_GroupNum = "1", U_Department = "Finance", U_Curr = "AUD", U_Creator = "BOOK",
                U_TotBefDi = 150.0, U_VatSum = 15.0, U_DocTotal = 165.0, U_DocumentID = Guid.NewGuid().ToString(),
                U_AOrigFName = "scan.pdf",
                ServiceRows = new[]
                {
                    new { U_Dscription = "Paper", U_Account = "600100", U_TaxCode = "I10", U_TaxAmount = 10.0, U_LineTotal = 100.0 },
                    new { U_Dscription = "Toner", U_Account = "600100", U_TaxCode = "I10", U_TaxAmount = 5.0, U_LineTotal = 50.0 }
                }
            });
        }

        private async Task<JToken> Find(string listName, string userCode, string documentID)
        {
            JArray documents = await client.GetList(string.Format(List, listName, userCode));
            // SingleOrDefault gives null when the list lacks the document, which the tests use to
            // assert absence; two matches would throw.
            return documents.SingleOrDefault(d => (string)d["u_DocumentID"] == documentID);
        }

        private async Task<string> AddDraft(JObject draft)
        {
            JToken result = Assert.Single(await client.PostList("api/APInvoiceUDO/AddInvoice_UDO", draft));
            // The add reply is only checked for success, with its description shown on failure.
            // The new docEntry is then read from BOOK's processed list, matched on the document's
            // U_DocumentID.
            Assert.True((bool)result["returnType"], (string)result["returnMessage_Description"]);
            return (string)(await Find("GetBookKeeper_ProcessedDocuments", "BOOK", (string)draft["U_DocumentID"]))["docEntry"];
        }

        private async Task<JObject> Details(string docEntry)
        {
            JArray details = await client.GetList("api/APInvoiceUDO/Get_APInvoiceUDO_Details?docEntry=" + docEntry + "&isUDO=Y&dbName=COMPANY_A");
            return (JObject)Assert.Single(details);
        }

        /// <summary>
        /// What the approver's form sends back: the draft's details with the status and remark of the approver
        /// that the template names at that level.
        /// </summary>
        private async Task<JToken> Decide(string docEntry, int approver, string status, string remark = "checked")
        {
            JObject document = await Details(docEntry);
            document["dbName"] = "COMPANY_A";
            document["userType"] = "A";
            // approver is a template level, not a user number. Level n's user is read from
            // u_Appr{n} and becomes updatedBy; that level's status goes into u_IsAppr{n}, and
            // formOpenByApproval{n} is set to true.
            document["updatedBy"] = document["u_Appr" + approver];
            document["u_IsAppr" + approver] = status;
            document["formOpenByApproval" + approver] = true;
            document["u_ApprRem"] = remark;
            // Details can give approverRows as null before any decision, and it is then sent back
            // as an empty array.
            if (document["approverRows"].Type == JTokenType.Null)
                document["approverRows"] = new JArray();
            return Assert.Single(await client.PostList("api/APInvoiceUDO/UpdateInvoice_UDO", document));
        }

        [Fact]
        public async Task ADraftReachesTheListsInboxesAndDetails()
        {
            JObject draft = Draft();
            string documentID = (string)draft["U_DocumentID"];
            string docEntry = await AddDraft(draft);

            JToken first = await Find("GetApprover_InboxDocuments", "APPR1", documentID);
            // Lower-case appr2 still finds the document, so the test expects the inbox to match
            // user codes regardless of case.
            JToken second = await Find("GetApprover_InboxDocuments", "appr2", documentID);
            // Each approver sees only their own level's form flag open: APPR1 level 1, APPR2 level
            // 2. A missing flag reads as null and fails the comparison.
            Assert.Equal(new bool?[] { true, false, false }, new[] { 1, 2, 3 }.Select(i => (bool?)first["formOpenByApproval" + i]));
            Assert.Equal(new bool?[] { false, true, false }, new[] { 1, 2, 3 }.Select(i => (bool?)second["formOpenByApproval" + i]));

            JObject details = await Details(docEntry);
            Assert.Equal("S1000", (string)details["u_CardCode"]);
            Assert.Equal("APPR2", (string)details["u_Appr2"]);
            Assert.Equal(165.0, (double)details["u_DocTotal"]);
            Assert.Equal(new[] { "Paper:100", "Toner:50" }, details["serviceRows"].Select(r => r["u_Dscription"] + ":" + r["u_LineTotal"]));
            // The details give the PDF as a web-root relative path with backslashes, named by
            // U_DocumentID, with viewer options after the #.
            Assert.Equal("\\Uploads\\" + documentID + ".pdf#zoom=122&toolbar=0&navpanes=0", (string)details["pdfFilePath"]);

            // The scanned PDF, put into the web root's Uploads after the program started, opens under its path.
            string pdfFile = Path.Combine(webRootPath, "Uploads", documentID + ".pdf");
            byte[] pdf = System.Text.Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n");
            File.WriteAllBytes(pdfFile, pdf);
            try
            {
                // The path becomes a URL by dropping the # options and switching to forward
                // slashes, so \Uploads\{id}.pdf is requested as /Uploads/{id}.pdf.
                HttpResponseMessage response = await client.GetAsync(((string)details["pdfFilePath"]).Split('#')[0].Replace('\\', '/'));
                Assert.Equal(System.Net.HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("application/pdf", response.Content.Headers.ContentType.MediaType);
                Assert.Equal(pdf, await response.Content.ReadAsByteArrayAsync());
            }
            finally
            {
                // The file is removed even when an assertion fails, so the Uploads folder keeps no
                // test files.
                File.Delete(pdfFile);
            }
        }

        [Theory]
        [InlineData("U_Department", "Sales", "Please define approval template against book keeper")]
        [InlineData("U_Dscription", "", "Description is mandatory for Row: 2")]
        [InlineData("U_Account", null, "Account is mandatory for Row: 2")]
        public async Task AddingADraftIsRefusedWithoutTemplateDescriptionOrAccount(string field, string value, string message)
        {
            JObject draft = Draft();
            // Department cases change the header; row cases change the second row, at index 1,
            // which the messages number from 1 as Row: 2. An empty description and a null account
            // are both refused.
            JObject target = field == "U_Department" ? draft : (JObject)draft["ServiceRows"][1];
            target[field] = value;

            JToken result = Assert.Single(await client.PostList("api/APInvoiceUDO/AddInvoice_UDO", draft));

            Assert.False((bool)result["returnType"]);
            Assert.Equal(message, (string)result["returnMessage_Description"]);
            // A refused document must not appear in BOOK's processed list.
            Assert.Null(await Find("GetBookKeeper_ProcessedDocuments", "BOOK", (string)draft["U_DocumentID"]));
        }

        [Fact]
        public async Task ApprovingAtTheLastLevelPostsThePurchaseInvoiceAndArchivesTheDraft()
        {
            JObject draft = Draft();
            string documentID = (string)draft["U_DocumentID"];
            string docEntry = await AddDraft(draft);

            // After level 1 approves, the document is not yet archived and moves on to APPR2's
            // inbox.
            Assert.True((bool)(await Decide(docEntry, 1, "Y"))["returnType"]);
            Assert.Null(await Find("GetBookKeeper_ArchivedDocuments", "BOOK", documentID));
            Assert.NotNull(await Find("GetApprover_InboxDocuments", "APPR2", documentID));

            JToken result = await Decide(docEntry, 2, "Y");

            Assert.True((bool)result["returnType"], (string)result["returnMessage_Description"]);
            // Each decision leaves one approver row, in level order, holding the approver, the
            // remark and the status.
            Assert.Equal(new[] { "APPR1:checked:Y", "APPR2:checked:Y" },
                (await Details(docEntry))["approverRows"].Select(r => r["u_Appr"] + ":" + r["u_ApprRem"] + ":" + r["u_ApprStat"]));
            Assert.NotNull(await Find("GetBookKeeper_ArchivedDocuments", "BOOK", documentID));
            Assert.NotNull(await Find("GetApprover_ArchivedDocuments", "APPR1", documentID));
            Assert.Null(await Find("GetBookKeeper_ProcessedDocuments", "BOOK", documentID));
            Assert.Null(await Find("GetApprover_InboxDocuments", "APPR2", documentID));

            using NpgsqlConnection conn = new NpgsqlConnection("Host=localhost;Username=pdfscanner;Password=pdfscanner");
            conn.Open();
            using NpgsqlCommand command = new NpgsqlCommand("SELECT P.\"CardCode\", P.\"VatSum\", P.\"DocTotal\", "
                + "(SELECT string_agg(L.\"Dscription\" || '/' || L.\"AcctCode\", ',' ORDER BY L.\"LineNum\") FROM \"COMPANY_A\".\"PCH1\" L WHERE L.\"DocEntry\" = P.\"DocEntry\") "
                + "FROM \"COMPANY_A\".\"OPCH\" P JOIN \"COMPANY_A\".\"@APINVOICE\" D ON D.\"U_SAPDocEn\" = P.\"DocEntry\" WHERE D.\"U_DocumentID\" = $1", conn);
            command.Parameters.Add(new NpgsqlParameter { Value = documentID });
            using NpgsqlDataReader reader = command.ExecuteReader();
            Assert.True(reader.Read());
            // The purchase invoice is found through the document's U_SAPDocEn. VatSum 15 and
            // DocTotal 165 repeat the document's totals, and the rows keep their order (LineNum 0
            // and 1) with description and account.
            Assert.Equal(("S1000", 15m, 165m, "Paper/600100,Toner/600100"),
                (reader.GetString(0), reader.GetDecimal(1), reader.GetDecimal(2), reader.GetString(3)));
        }

        [Fact]
        public async Task AnApprovalAfterARejectionStaysProcessedAndUnposted()
        {
            JObject draft = Draft();
            string documentID = (string)draft["U_DocumentID"];
            string docEntry = await AddDraft(draft);

            // A rejection at level 1 takes the document out of APPR1's inbox. A later approval at
            // level 2 still leaves it in the processed lists and unarchived.
            Assert.True((bool)(await Decide(docEntry, 1, "N", "wrong amount"))["returnType"]);
            Assert.Null(await Find("GetApprover_InboxDocuments", "APPR1", documentID));
            Assert.True((bool)(await Decide(docEntry, 2, "Y"))["returnType"]);

            Assert.NotNull(await Find("GetApprover_ProcessedDocuments", "APPR2", documentID));
            Assert.NotNull(await Find("GetBookKeeper_ProcessedDocuments", "BOOK", documentID));
            Assert.Null(await Find("GetBookKeeper_ArchivedDocuments", "BOOK", documentID));
            Assert.Equal(new[] { "APPR1:wrong amount:N", "APPR2:checked:Y" },
                (await Details(docEntry))["approverRows"].Select(r => r["u_Appr"] + ":" + r["u_ApprRem"] + ":" + r["u_ApprStat"]));
        }

        [Theory]
        [InlineData(null, "checked", "Approval Status is mandatory")]
        [InlineData("Y", "", "Approval Remark is mandatory")]
        public async Task AnApprovalIsRefusedWithoutStatusOrRemark(string status, string remark, string message)
        {
            // A bare body carrying only approver-1 fields and DocEntry 1 is enough; the test
            // expects the mandatory-field message for the missing status or remark.
            JObject document = JObject.FromObject(new
            {
                DBName = "COMPANY_A", DocEntry = "1", UserType = "A", UpdatedBy = "APPR1", U_Appr1 = "APPR1",
                U_IsAppr1 = status, formOpenByApproval1 = true, U_ApprRem = remark
            });

            JToken result = Assert.Single(await client.PostList("api/APInvoiceUDO/UpdateInvoice_UDO", document));

            Assert.False((bool)result["returnType"]);
            Assert.Equal(message, (string)result["returnMessage_Description"]);
        }

        [Fact]
        public async Task APurchaseInvoiceThatTheServiceLayerRefusesLeavesTheDraftInTheInbox()
        {
            // The IT department's template has one approver, APPR2, at the first level.
            JObject draft = Draft("NOPE");
            draft["U_Department"] = "IT";
            string documentID = (string)draft["U_DocumentID"];
            string docEntry = await AddDraft(draft);

            // Level 1 is the only level here, so this approval tries to post the purchase invoice.
            // The Service Layer refuses card code NOPE with Invalid BP code 'NOPE', and the reply
            // passes that text on after its own prefix.
            JToken result = await Decide(docEntry, 1, "Y");

            Assert.False((bool)result["returnType"]);
            Assert.Equal("Error occured during process: Invalid BP code 'NOPE'", (string)result["returnMessage_Description"]);
            // After the failed post the document is still in APPR2's inbox and not archived.
            Assert.NotNull(await Find("GetApprover_InboxDocuments", "APPR2", documentID));
            Assert.Null(await Find("GetBookKeeper_ArchivedDocuments", "BOOK", documentID));
        }
    }
}
