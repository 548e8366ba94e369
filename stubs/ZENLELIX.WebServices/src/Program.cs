// Local replacement of the ZENLELIX web services, written for this project. It answers the
// Assistant's and the Installer's requests from the files beside it (copied to the output):
// data/*.json for the answers, files/ for the downloads the data points at and pages/ for the
// sign-in result pages. It listens at the "Urls" address in appsettings.json.
using System.Text.Json;

var builder = WebApplication.CreateBuilder(new WebApplicationOptions
{
    Args = args,
    ContentRootPath = AppContext.BaseDirectory,
});
var app = builder.Build();

// Only the last segment of a requested name is used, so a request never reaches outside its folder.
static string PathOf(string folder, string name) => Path.Combine(AppContext.BaseDirectory, folder, Path.GetFileName(name));

static IResult Data(string name) => Results.File(PathOf("data", name), "application/json");

static IResult FileOrNotFound(string path, string contentType) =>
    File.Exists(path) ? Results.File(path, contentType) : Results.NotFound();

// The listed personal access tokens and their contact names, read again on every request.
static string? ContactNameOf(string? pat) =>
    JsonSerializer.Deserialize<TokenList>(File.ReadAllText(PathOf("data", "personal-access-tokens.json")), JsonSerializerOptions.Web)!
        .Tokens.FirstOrDefault(token => !string.IsNullOrEmpty(pat) && token.Pat == pat)?.ContactName;

app.MapGet("/products/all", () => Data("products-all.json"));

// A listed personal access token ("pat") or a signed-in account's id ("m") is needed.
app.MapGet("/products/user", (string? pat, string? m) =>
    !string.IsNullOrEmpty(m) || ContactNameOf(pat) != null ? Data("products-user.json") : Results.Unauthorized());

// An unlisted token gets an answer without a contact name, which the client takes as a rejection.
app.MapGet("/personal-access-token/validate", (string? pat) =>
    ContactNameOf(pat) is { } contactName ? Results.Json(new { contactName }) : Results.Json(new { }));

app.MapGet("/assistant/auto-upgrade", () => Data("auto-upgrade.json"));

// The Installer asks its base address itself, "dependencies/" (CurrentVersionPath is not used).
app.MapGet("/dependencies/", () => Data("dependencies.json"));

// login-success, login-failed, logout-success and logout-failed.
app.MapGet("/assistant/{page}", (string page) => FileOrNotFound(PathOf("pages", page + ".html"), "text/html; charset=utf-8"));

app.MapGet("/files/{name}", (string name) => FileOrNotFound(PathOf("files", name), "application/octet-stream"));

app.Run();

internal record Token(string Pat, string ContactName);

internal record TokenList(List<Token> Tokens);
