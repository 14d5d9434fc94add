// Stand-in for the translation-management service used by DALDAVEL's RWSAPIHelper and translation job.
// Settings: appsettings.json, copied next to the dll at build. State lives in memory only.
// Listens on http://127.0.0.1:5188 unless --urls or ASPNETCORE_URLS gives another 127.0.0.1 address.
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using System.Xml;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
var urls = builder.Configuration["urls"] ?? "http://127.0.0.1:5188";
if (urls.Split(';').Any(u => new Uri(u).Host != "127.0.0.1")) throw new InvalidOperationException("Bind to 127.0.0.1 only, not " + urls);
builder.WebHost.UseUrls(urls);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);

// The account's keys are the token request's form field names.
var account = builder.Configuration.GetSection("Account");
string[] accountFields = ["client_id", "client_secret", "username", "password"];
if (accountFields.Any(f => string.IsNullOrEmpty(account[f]))) throw new InvalidOperationException("Settings lack an Account field.");
var options = builder.Configuration.GetSection("ProjectOptions").Get<List<ProjectOption>>() ?? [];
var tokenLifetime = builder.Configuration.GetValue("TokenLifetimeSeconds", 3600);

// Status number i has the name at index i + 1, as in the client's ProjectStatusEnum.
string[] statusNames = ["All", "Preparing", "ForApproval", "InProgress", "ForDownload", "Completed", "PartialDownload",
    "InReview", "Reviewed", "InSignoff", "Signedoff", "ForVendorSelection", "Cancelled", "New"];
const int ForDownload = 3, Completed = 4;

var tokens = new ConcurrentDictionary<string, DateTime>();
var files = new ConcurrentDictionary<string, StoredFile>();
var projects = new ConcurrentDictionary<string, Project>();
var projectCount = 0;

var app = builder.Build();

// Every call but the token request needs an unexpired token from here; the scheme may be in any case.
app.Use(async (context, next) =>
{
    var header = context.Request.Headers.Authorization.ToString();
    var token = header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? header[7..].Trim() : "";
    if (context.Request.Path.Equals("/auth/token", StringComparison.OrdinalIgnoreCase)
        || tokens.TryGetValue(token, out var expires) && expires > DateTime.UtcNow) { await next(); return; }
    context.Response.StatusCode = 401;
    await context.Response.WriteAsJsonAsync(new { Message = "Authorization has been denied for this request." });
});

app.MapPost("/auth/token", async (HttpRequest request) =>
{
    var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
    if (form["grant_type"] != "password" || accountFields.Any(f => form[f] != account[f]))
        return Results.BadRequest(new { error = "invalid_grant", error_description = "The grant type or credentials are incorrect." });
    foreach (var old in tokens.Where(t => t.Value <= DateTime.UtcNow)) tokens.TryRemove(old.Key, out _);
    var token = NewId();
    tokens[token] = DateTime.UtcNow.AddSeconds(tokenLifetime);
    return Results.Ok(new { access_token = token, token_type = "bearer", expires_in = tokenLifetime });
});

app.MapGet("/projects/options", () => Results.Ok(options));

app.MapPost("/files/{optionId}", async (string optionId, HttpRequest request) =>
{
    if (!options.Any(o => o.Id == optionId)) return Error(404, $"No project option '{optionId}'.");
    var form = request.HasFormContentType ? await request.ReadFormAsync() : FormCollection.Empty;
    if (form.Files["file"] is not { } upload) return Error(400, "No file named 'file' in the form.");
    using var buffer = new MemoryStream();
    await upload.CopyToAsync(buffer);
    var file = new StoredFile(NewId(), form["fileName"].FirstOrDefault() is { Length: > 0 } name ? name : upload.FileName, optionId, buffer.ToArray());
    int words;
    try { words = LeafTexts(LoadXml(file.Content)).Sum(t => Inner(t.Value).Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Length); }
    catch (XmlException e) { return Error(400, "Not well-formed XML: " + e.Message); }
    files[file.Id] = file;
    return Results.Json(new[] { new { FileId = file.Id, FileName = file.Name, IsTranslatable = true, WordCount = words, UploadComplete = true } }, statusCode: 201);
});

app.MapPost("/projects", async (HttpRequest request) =>
{
    CreateProjectRequest body;
    try { body = await request.ReadFromJsonAsync<CreateProjectRequest>(); }
    catch (Exception e) when (e is JsonException or InvalidOperationException) { return Error(400, "Bad project JSON: " + e.Message); }
    var option = options.FirstOrDefault(o => o.Id == body?.ProjectOptionsId);
    if (body == null || option == null) return Error(400, $"No project option '{body?.ProjectOptionsId}'.");
    if (ParseDate(body.DueDate) is not { } dueDate) return Error(400, $"DueDate '{body.DueDate}' is not a date.");
    var pairs = option.LanguagePairs.Where(p => p.Source.Code == body.SrcLang).ToList();
    if (pairs.Count == 0) return Error(400, $"Option '{option.Name}' has no source language '{body.SrcLang}'.");
    if (body.Files is not { Count: > 0 }) return Error(400, "A project needs at least one file.");
    // The project is at ForDownload with its files translated as soon as it is created, unlike the
    // real service, where a project reaches that status only after the translation work is done.
    var project = new Project(NewId(), body.Name ?? "", body.Description ?? "", DateTime.UtcNow, dueDate, option.Id, option.Name, pairs[0].Source) { Status = ForDownload };
    foreach (var entry in body.Files)
    {
        if (entry.FileId == null || !files.TryGetValue(entry.FileId, out var file) || file.OptionId != option.Id)
            return Error(400, $"No file '{entry.FileId}' for option '{option.Name}'.");
        if (entry.Targets is not { Length: > 0 }) return Error(400, $"File '{entry.FileId}' has no targets.");
        foreach (var code in entry.Targets.Distinct())
        {
            if (pairs.FirstOrDefault(p => p.Target.Code == code)?.Target is not { } target)
                return Error(400, $"Option '{option.Name}' has no pair '{body.SrcLang}' to '{code}'.");
            if (!project.TargetLanguages.Contains(target)) project.TargetLanguages.Add(target);
            project.Files.Add(new TargetFile(NewId(), file.Name, file.Id, target, Translate(file.Content, target.CultureCode)));
        }
    }
    projects[project.Id] = project;
    var first = Interlocked.Increment(ref projectCount) == 1;
    return Results.Ok(new { Result = 0, ProjectId = project.Id, ExpectExtendedPreparationTime = false, IsUsersFirstProject = first });
});

// Newest first, filtered by status name if given, then paged by $skip and $top (default: all); $orderBy is ignored.
app.MapGet("/projects/list/{status?}", (string status, HttpRequest request) =>
{
    var number = status == null ? -1 : Array.FindIndex(statusNames, n => n.Equals(status, StringComparison.OrdinalIgnoreCase)) - 1;
    if (number < -1) return Error(400, $"Unknown project status '{status}'.");
    var skip = int.TryParse(request.Query["$skip"], out var s) ? s : 0;
    var top = int.TryParse(request.Query["$top"], out var t) ? t : int.MaxValue;
    return Results.Ok(projects.Values.Where(p => number == -1 || p.Status == number).OrderByDescending(p => p.CreatedDate)
        .Skip(skip).Take(top).ToList());
});

app.MapGet("/projects/{id}", (string id) =>
{
    if (!projects.TryGetValue(id, out var p)) return Error(404, $"No project '{id}'.");
    return Results.Ok(new
    {
        p.Id, p.Name, p.Description, p.CreatedDate, p.DueDate, p.ProjectOptionsId, p.ProjectOptionName, p.DeliveredDate, p.Status,
        p.TargetLanguages, SourceLangauge = p.Source,
        LanguagePairDetails = p.TargetLanguages.Select(l => new
        {
            Language = l,
            Files = p.Files.Where(f => f.TargetLanguage == l).Select(f => new { f.Id, f.Name, f.SourceId, f.TargetLanguage })
        })
    });
});

app.MapGet("/files/{projectId}/{fileId}", (string projectId, string fileId) =>
    projects.TryGetValue(projectId, out var p) && p.Files.FirstOrDefault(f => f.Id == fileId) is { } file
        ? Results.Bytes(file.Content, "application/xml") : Error(404, $"No file '{fileId}' in project '{projectId}'."));

app.MapDelete("/projects/{id}", (string id) =>
{
    if (!projects.TryGetValue(id, out var p)) return Error(404, $"No project '{id}'.");
    p.Status = Completed;
    p.DeliveredDate ??= DateTime.UtcNow;
    return Results.Ok(p);
});

app.Run();

static IResult Error(int status, string message) => Results.Json(new { Message = message }, statusCode: status);

static string NewId() => Guid.NewGuid().ToString();

static XmlDocument LoadXml(byte[] content)
{
    var document = new XmlDocument { PreserveWhitespace = true };
    document.Load(XmlReader.Create(new MemoryStream(content), new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit }));
    return document;
}

// The first non-blank text or CDATA node of each element that has no child elements.
static IEnumerable<XmlNode> LeafTexts(XmlDocument document) =>
    document.SelectNodes("//*[not(*)]").Cast<XmlNode>().Select(e => e.ChildNodes.Cast<XmlNode>()
        .FirstOrDefault(n => n is XmlText or XmlCDataSection && !string.IsNullOrWhiteSpace(n.Value))).OfType<XmlNode>();

// The text inside the "<![CDATA[" ... "]]>" that the client writes around each field value.
static string Inner(string text) =>
    !text.StartsWith("<![CDATA[") ? text : text.EndsWith("]]>") ? text[9..^3] : text[9..];

// The translators' work: "[culture] " goes before each leaf text, inside a leading "<![CDATA[".
static byte[] Translate(byte[] content, string culture)
{
    var document = LoadXml(content);
    foreach (var node in LeafTexts(document).Where(n => !string.IsNullOrWhiteSpace(Inner(n.Value))).ToList())
        node.Value = node.Value.Insert(node.Value.StartsWith("<![CDATA[") ? 9 : 0, $"[{culture}] ");
    return Encoding.UTF8.GetBytes(document.OuterXml);
}

// The "/Date(ms)/" form (UTC milliseconds) that JavaScriptSerializer writes; null when not that or out of range.
static DateTime? ParseDate(string text)
{
    var match = Regex.Match(text ?? "", @"^/Date\((-?\d{1,15})([+-]\d{4})?\)/$");
    var milliseconds = match.Success ? long.Parse(match.Groups[1].Value) : long.MinValue;
    return milliseconds is >= -62135596800000 and <= 253402300799999 ? DateTime.UnixEpoch.AddMilliseconds(milliseconds) : null;
}

// Classes, so that the binder leaves lists the settings omit empty; metadata items are passed on as written.
class ProjectOption
{
    public string Id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public List<LanguagePair> LanguagePairs { get; set; } = [];
    public List<Dictionary<string, string>> Metadata { get; set; } = [];
}

class LanguagePair
{
    public Language Source { get; set; }
    public Language Target { get; set; }
}

class Language
{
    public string Code { get; set; }
    public string CultureCode { get; set; }
    public string Name { get; set; }
    public string ShortName { get; set; }
}

record StoredFile(string Id, string Name, string OptionId, byte[] Content);

record TargetFile(string Id, string Name, string SourceId, Language TargetLanguage, byte[] Content);

record CreateFile(string FileId, string[] Targets);

record CreateProjectRequest(string Name, string Description, string DueDate, string SrcLang, string ProjectOptionsId, List<CreateFile> Files);

// Serialized as it is for the project list.
record Project(string Id, string Name, string Description, DateTime CreatedDate, DateTime DueDate,
    string ProjectOptionsId, string ProjectOptionName, [property: JsonIgnore] Language Source)
{
    public DateTime? DeliveredDate { get; set; }
    public int Status { get; set; }
    public List<Language> TargetLanguages { get; } = [];
    [JsonIgnore] public List<TargetFile> Files { get; } = [];
}
