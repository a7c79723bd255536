// Stand-in for the SAP Business One Service Layer, the REST server through which PDFScannerCore writes to SAP.
// It can't be had here, so this small server does the same work on the stand-in HANA database (PostgreSQL):
// Login, PaymentTermsTypes, ProfitCenters, APINVOICE (POST and PATCH) and PurchaseInvoices. Errors come as the
// Service Layer's body {"error":{"code":N,"message":{"lang":"en-us","value":"text"}}}.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using Npgsql;
using NpgsqlTypes;

WebApplicationBuilder builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(options => options.SerializerOptions.PropertyNamingPolicy = null);
WebApplication app = builder.Build();
string connectionString = app.Configuration.GetConnectionString("Database");
// Sessions map a session id to its company and are never removed or timed out here, while the real
// Service Layer ends a session on Logout or after SessionTimeout idle minutes (30 by default).
ConcurrentDictionary<string, string> sessions = new ConcurrentDictionary<string, string>();
object writeLock = new object();
Dictionary<string, string> rowTables = new Dictionary<string, string>
{
    ["APINVOICE1Collection"] = "@APINVOICE1",
    ["APINVOICE2Collection"] = "@APINVOICE2"
};

app.Use(async (http, next) =>
{
    try
    {
        await next(http);
    }
    catch (Exception ex)
    {
        await Error(400, ex.Message).ExecuteAsync(http);
    }
});

// Every call but Login needs the session cookie of a logged-in company.
app.Use(async (http, next) =>
{
    string sessionId = http.Request.Cookies["B1SESSION"];
    string company = null;
    if (sessionId != null)
        sessions.TryGetValue(sessionId, out company);
    if (company == null && http.Request.Path != "/b1s/v1/Login")
    {
        await Error(401, "Invalid session").ExecuteAsync(http);
        return;
    }
    http.Items["company"] = company;
    await next(http);
});

app.MapPost("/b1s/v1/Login", async (HttpContext http) =>
{
    JsonObject body = await ReadBody(http);
    string company = (string)body["CompanyDB"];
    using NpgsqlConnection conn = Open();
    bool known = Count(conn, "SELECT count(*) FROM information_schema.schemata WHERE schema_name = $1", company) > 0
        && Count(conn, "SELECT count(*) FROM " + Quote(company) + ".ousr WHERE \"USER_CODE\" = $1 AND \"Password\" = $2",
            (string)body["UserName"], (string)body["Password"]) > 0;
    if (!known)
        return Error(401, "Login failed: unknown company, user name or password");
    string sessionId = Guid.NewGuid().ToString();
    sessions[sessionId] = company;
    http.Response.Cookies.Append("B1SESSION", sessionId);
    return Results.Json(new { SessionId = sessionId, SessionTimeout = 30 });
});

app.MapGet("/b1s/v1/PaymentTermsTypes", (HttpContext http) =>
    List(http, "SELECT \"GroupNum\" AS \"GroupNumber\", \"PymntGroup\" AS \"PaymentTermsGroupName\" FROM {0}.octg ORDER BY 1"));

app.MapGet("/b1s/v1/ProfitCenters", (HttpContext http) =>
    List(http, "SELECT \"PrcCode\" AS \"CenterCode\", \"PrcName\" AS \"CenterName\", \"DimCode\" AS \"InWhichDimension\" FROM {0}.oprc ORDER BY 1"));

app.MapPost("/b1s/v1/APINVOICE", async (HttpContext http) =>
{
    JsonObject body = await ReadBody(http);
    string company = (string)http.Items["company"];
    lock (writeLock)
    {
        using NpgsqlConnection conn = Open();
        using NpgsqlTransaction transaction = conn.BeginTransaction();
        int docEntry = Count(conn, "SELECT COALESCE(MAX(\"DocEntry\"), 0) + 1 FROM " + Quote(company) + ".\"@APINVOICE\"");
        body["DocEntry"] = docEntry;
        body["DocNum"] = docEntry;
        Insert(conn, company, "@APINVOICE", Header(body));
        WriteRows(conn, company, docEntry, body, false);
        transaction.Commit();
        return Results.Json(body, statusCode: 201);
    }
});

app.MapMethods("/b1s/v1/APINVOICE({docEntry:int})", new[] { "PATCH" }, async (HttpContext http, int docEntry) =>
{
    JsonObject body = await ReadBody(http);
    string company = (string)http.Items["company"];
    bool replace = http.Request.Headers["B1S-ReplaceCollectionsOnPatch"] == "true";
    lock (writeLock)
    {
        using NpgsqlConnection conn = Open();
        using NpgsqlTransaction transaction = conn.BeginTransaction();
        if (Count(conn, "SELECT count(*) FROM " + Quote(company) + ".\"@APINVOICE\" WHERE \"DocEntry\" = $1", docEntry) == 0)
            return Error(404, "No matching records found");
        Dictionary<string, JsonNode> fields = Header(body);
        if (fields.Count > 0)
        {
            CheckColumns(conn, company, "@APINVOICE", fields.Keys);
            List<string> assignments = fields.Keys.Select((name, i) => Quote(name) + " = $" + (i + 1)).ToList();
            Execute(conn, "UPDATE " + Quote(company) + ".\"@APINVOICE\" SET " + string.Join(", ", assignments)
                + " WHERE \"DocEntry\" = $" + (fields.Count + 1), fields.Values.Select(Text).Append(docEntry.ToString()).ToArray());
        }
        WriteRows(conn, company, docEntry, body, replace);
        transaction.Commit();
        return Results.NoContent();
    }
});

app.MapPost("/b1s/v1/PurchaseInvoices", async (HttpContext http) =>
{
    JsonObject body = await ReadBody(http);
    string company = (string)http.Items["company"];
    lock (writeLock)
    {
        using NpgsqlConnection conn = Open();
        string cardCode = (string)body["CardCode"];
        if (Count(conn, "SELECT count(*) FROM " + Quote(company) + ".ocrd WHERE \"CardCode\" = $1", cardCode) == 0)
            return Error(400, "Invalid BP code '" + cardCode + "'");
        using NpgsqlTransaction transaction = conn.BeginTransaction();
        // DocNum is set equal to DocEntry, the current maximum plus one; the real Service Layer
        // takes DocNum from the document's numbering series.
        int docEntry = Count(conn, "SELECT COALESCE(MAX(\"DocEntry\"), 0) + 1 FROM " + Quote(company) + ".\"OPCH\"");
        JsonArray lines = body["DocumentLines"] as JsonArray ?? new JsonArray();
        double vatSum = lines.Sum(line => (double)line["NetTaxAmount"]);
        double docTotal = lines.Sum(line => (double)line["LineTotal"]) + vatSum;
        Insert(conn, company, "OPCH", new Dictionary<string, JsonNode>
        {
            ["DocEntry"] = docEntry, ["DocNum"] = docEntry,
            ["DocType"] = (string)body["DocType"] == "dDocument_Service" ? "S" : "I",
            ["CardCode"] = cardCode, ["CardName"] = body["CardName"]?.DeepClone(),
            ["DocDate"] = body["DocDate"]?.DeepClone(), ["DocDueDate"] = body["DocDueDate"]?.DeepClone(),
            ["TaxDate"] = body["TaxDate"]?.DeepClone(), ["CntctCode"] = body["CntctCode"]?.DeepClone(),
            ["NumAtCard"] = body["NumAtCard"]?.DeepClone(), ["GroupNum"] = body["GroupNum"]?.DeepClone(),
            ["Comments"] = body["Comments"]?.DeepClone(), ["DiscSum"] = 0, ["TotalExpns"] = 0,
            ["VatSum"] = vatSum, ["DocTotal"] = docTotal
        });
        for (int i = 0; i < lines.Count; i++)
        {
            Insert(conn, company, "PCH1", new Dictionary<string, JsonNode>
            {
                ["DocEntry"] = docEntry, ["LineNum"] = i,
                ["Dscription"] = lines[i]["ItemDescription"]?.DeepClone(), ["AcctCode"] = lines[i]["AccountCode"]?.DeepClone(),
                ["VatGroup"] = lines[i]["VatGroup"]?.DeepClone(), ["VatSum"] = lines[i]["NetTaxAmount"]?.DeepClone(),
                ["LineTotal"] = lines[i]["LineTotal"]?.DeepClone()
            });
        }
        transaction.Commit();
        // Only five fields come back here, whereas the real Service Layer answers a created
        // document with the whole document.
        return Results.Json(new { DocEntry = docEntry, DocNum = docEntry, CardCode = cardCode, VatSum = vatSum, DocTotal = docTotal }, statusCode: 201);
    }
});

app.Run();

IResult Error(int code, string text)
{
    // code repeats the HTTP status, unlike the real Service Layer, whose error code is SAP's own
    // number, mostly negative and separate from the HTTP status.
    return Results.Json(new { error = new { code, message = new { lang = "en-us", value = text } } }, statusCode: code);
}

async Task<JsonObject> ReadBody(HttpContext http)
{
    return (JsonObject)await JsonNode.ParseAsync(http.Request.Body);
}

NpgsqlConnection Open()
{
    NpgsqlConnection conn = new NpgsqlConnection(connectionString);
    conn.Open();
    return conn;
}

string Quote(string name)
{
    return "\"" + name.Replace("\"", "\"\"") + "\"";
}

// Values go in as text of unknown type, so PostgreSQL reads them as the column's type.
NpgsqlCommand Command(NpgsqlConnection conn, string sql, object[] values)
{
    NpgsqlCommand command = new NpgsqlCommand(sql, conn);
    foreach (object value in values)
        command.Parameters.Add(new NpgsqlParameter { Value = value?.ToString() ?? (object)DBNull.Value, NpgsqlDbType = NpgsqlDbType.Unknown });
    return command;
}

int Count(NpgsqlConnection conn, string sql, params object[] values)
{
    using NpgsqlCommand command = Command(conn, sql, values);
    return Convert.ToInt32(command.ExecuteScalar());
}

void Execute(NpgsqlConnection conn, string sql, params object[] values)
{
    using NpgsqlCommand command = Command(conn, sql, values);
    command.ExecuteNonQuery();
}

string Text(JsonNode node)
{
    return node?.ToString();
}

IResult List(HttpContext http, string sql)
{
    string company = (string)http.Items["company"];
    using NpgsqlConnection conn = Open();
    using NpgsqlCommand command = new NpgsqlCommand(string.Format(sql, Quote(company)), conn);
    using NpgsqlDataReader reader = command.ExecuteReader();
    JsonArray value = new JsonArray();
    while (reader.Read())
    {
        JsonObject entry = new JsonObject();
        for (int i = 0; i < reader.FieldCount; i++)
            entry[reader.GetName(i)] = JsonValue.Create(reader.GetValue(i));
        value.Add(entry);
    }
    return Results.Json(new JsonObject { ["value"] = value });
}

// The document's own fields: everything but its row collections.
Dictionary<string, JsonNode> Header(JsonObject body)
{
    return body.Where(field => !rowTables.ContainsKey(field.Key)).ToDictionary(field => field.Key, field => field.Value?.DeepClone());
}

void CheckColumns(NpgsqlConnection conn, string company, string table, IEnumerable<string> names)
{
    foreach (string name in names)
    {
        if (Count(conn, "SELECT count(*) FROM information_schema.columns WHERE table_schema = $1 AND table_name = $2 AND column_name = $3",
            company, table, name) == 0)
            throw new InvalidOperationException("Property '" + name + "' of '" + table + "' is invalid");
    }
}

void Insert(NpgsqlConnection conn, string company, string table, Dictionary<string, JsonNode> fields)
{
    CheckColumns(conn, company, table, fields.Keys);
    Execute(conn, "INSERT INTO " + Quote(company) + "." + Quote(table) + " (" + string.Join(", ", fields.Keys.Select(Quote))
        + ") VALUES (" + string.Join(", ", fields.Keys.Select((name, i) => "$" + (i + 1))) + ")", fields.Values.Select(Text).ToArray());
}

// Rows of each collection sent are added after the existing ones, or replace them.
void WriteRows(NpgsqlConnection conn, string company, int docEntry, JsonObject body, bool replace)
{
    foreach (KeyValuePair<string, string> collection in rowTables)
    {
        if (body[collection.Key] is not JsonArray rows)
            continue;
        string table = Quote(company) + "." + Quote(collection.Value);
        if (replace)
            Execute(conn, "DELETE FROM " + table + " WHERE \"DocEntry\" = $1", docEntry);
        int lineId = Count(conn, "SELECT COALESCE(MAX(\"LineId\"), 0) FROM " + table + " WHERE \"DocEntry\" = $1", docEntry);
        foreach (JsonNode row in rows)
        {
            Dictionary<string, JsonNode> fields = ((JsonObject)row).ToDictionary(field => field.Key, field => field.Value?.DeepClone());
            fields["DocEntry"] = docEntry;
            fields["LineId"] = ++lineId;
            Insert(conn, company, collection.Value, fields);
        }
    }
}
