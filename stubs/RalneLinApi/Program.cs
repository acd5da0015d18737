// Stands in for the ad network's server (which can't be had): the API that the agent's clients
// (IRalneLinApiV1, IRalneLinApiOld) call, the site page where a pin is confirmed, the files of
// the ads and placeholders, and read-back routes for what the agent sent. Started as
//   dotnet run --project stubs/RalneLinApi -- --urls http://127.0.0.1:5080 --content DIR
// (--pin-seconds N sets how long a pin lives, 600 by default). Answers are Json.NET, as the
// models carry its attributes.
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using RalneLin.Models.Displays;
using RalneLinApi;

var builder = WebApplication.CreateBuilder(args);
var contentRoot = Path.GetFullPath(builder.Configuration["content"] ?? "content");
Directory.CreateDirectory(contentRoot);
var state = new ServerState(new ContentFolder(contentRoot),
    TimeSpan.FromSeconds(builder.Configuration.GetValue("pin-seconds", 600)));
var app = builder.Build();

// The content folder's files, with Content-Length.
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(contentRoot),
    RequestPath = "/files",
    ServeUnknownFileTypes = true
});

// Pairing (IRalneLinApiV1).
app.MapPost("/api/v1/pins", () => Json(state.NewPin()));
app.MapPost("/api/v1/pins/{pin}/pair", async (string pin, HttpRequest request) =>
{
    var token = state.Pair(pin, (await ReadJson<PairCodeHelper>(request))?.Type);
    return token == null ? Results.NotFound() : token.Length == 0 ? Results.NoContent() : Json(token);
});

// The agent's calls (IRalneLinApiOld).
app.MapPost("/api/agent/ping", async (HttpRequest request) =>
    FindByBearer(request) is { } display
        ? Json(state.Ping(display, await ReadJson<PingModel>(request), ServerUri(request)))
        : Results.Unauthorized());
app.MapGet("/api/agent/{tokenApp}/next", (string tokenApp, short duration, Guid? lastPrintId, HttpRequest request) =>
    state.FindByToken(tokenApp) is { } display
        ? Json(state.Next(display, duration, lastPrintId, ServerUri(request)))
        : Results.Unauthorized());
app.MapGet("/api/agent/{tokenApp}/advertisements", (string tokenApp, HttpRequest request) =>
    state.FindByToken(tokenApp) is { } ? Json(state.GetAdvertisements(ServerUri(request))) : Results.Unauthorized());
app.MapPost("/api/agent/{tokenApp}/oem", (string tokenApp, string token) =>
{
    if (!(state.FindByToken(tokenApp) is { } display)) return Results.Unauthorized();
    if (string.IsNullOrWhiteSpace(token)) return Results.BadRequest();
    state.LinkOem(display, token);
    return Results.NoContent();
});
app.MapPost("/api/agent/displays/{displayId:int}/logs", async (int displayId, HttpRequest request) =>
{
    var display = FindByBearer(request);
    if (display == null || display.Model.DisplayId != displayId) return Results.Unauthorized();
    var zip = await ReadJson<byte[]>(request);
    if (zip == null) return Results.BadRequest();
    state.AddLogs(display, zip);
    return Results.NoContent();
});

// Read back what the server holds.
app.MapGet("/api/agent/{tokenApp}/oem", (string tokenApp) =>
    state.FindByToken(tokenApp) is { } display ? Json(display.OemLinks) : Results.NotFound());
app.MapGet("/displays/{displayId:int}", (int displayId) =>
    state.FindById(displayId) is { } display ? Json(state.Describe(display)) : Results.NotFound());
app.MapGet("/displays/{displayId:int}/logs/{index:int}", (int displayId, int index) =>
    state.FindById(displayId) is { } display && index >= 0 && index < display.Logs.Count
        ? Results.File(display.Logs[index].Zip, "application/zip")
        : Results.NotFound());

// The site: the agent shows ClientEndpoint; the pin is confirmed on /display/new.
app.MapGet("/", () => Results.Redirect("/display/new"));
app.MapGet("/display/new", () => Html(
    "<h1>Pair a display</h1><form method=\"post\">" +
    "<p><label>Pin <input name=\"pin\" required></label></p>" +
    "<p><label>Name <input name=\"name\" required></label></p>" +
    "<p><label>Company <input name=\"company\"></label></p>" +
    "<p><label>Language <input name=\"language\" value=\"en\"></label></p>" +
    "<p><button type=\"submit\">Pair</button></p></form>"));
app.MapPost("/display/new", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var display = state.ConfirmPin(form["pin"], form["name"], form["company"], form["language"]);
    return display == null
        ? Html("<h1>Unknown or expired pin</h1><p><a href=\"/display/new\">Try again</a></p>", 404)
        : Html($"<h1>Paired</h1><p>Display <b id=\"displayId\">{display.Model.DisplayId}</b> " +
               $"({WebUtility.HtmlEncode(display.Model.Name)}) is paired. " +
               $"<a href=\"/displays/{display.Model.DisplayId}\">Its state</a></p>");
});
// The display's settings, as an owner changes them on the site; only the fields given change.
app.MapPost("/displays/{displayId:int}", async (int displayId, HttpRequest request) =>
{
    if (!(state.FindById(displayId) is { } display)) return Results.NotFound();
    var form = await request.ReadFormAsync();
    state.Update(display, model =>
    {
        model.Name = form.ContainsKey("name") ? (string)form["name"] : model.Name;
        model.DisplayNameRaw = form.ContainsKey("name") ? (string)form["name"] : model.DisplayNameRaw;
        model.Company = form.ContainsKey("company") ? (string)form["company"] : model.Company;
        model.Language = form.ContainsKey("language") ? (string)form["language"] : model.Language;
        model.Watermark = form.ContainsKey("watermark") ? bool.Parse(form["watermark"]) : model.Watermark;
        model.GenerateLogs = form.ContainsKey("generateLogs") ? bool.Parse(form["generateLogs"]) : model.GenerateLogs;
        model.RequestLogs = form.ContainsKey("requestLogs") ? bool.Parse(form["requestLogs"]) : model.RequestLogs;
    });
    return Json(state.Describe(display));
});

await app.StartAsync();
// One line a caller can wait for; with --urls http://127.0.0.1:0 it names the port given.
Console.WriteLine("RalneLinApi listening on " + string.Join(" ", app.Urls));
await app.WaitForShutdownAsync();

Display FindByBearer(HttpRequest request)
{
    var header = request.Headers.Authorization.ToString();
    return header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
        ? state.FindByToken(header.Substring("Bearer ".Length).Trim())
        : null;
}

static Uri ServerUri(HttpRequest request) => new Uri($"{request.Scheme}://{request.Host}{request.PathBase}/");

static IResult Json(object value) => Results.Text(JsonConvert.SerializeObject(value), "application/json");

static IResult Html(string body, int status = 200) =>
    Results.Content($"<!DOCTYPE html><html><body>{body}</body></html>", "text/html", null, status);

/// <summary>
/// Json.NET body of the request; default when it is empty.
/// </summary>
static async Task<T> ReadJson<T>(HttpRequest request)
{
    using var reader = new StreamReader(request.Body);
    return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
}
