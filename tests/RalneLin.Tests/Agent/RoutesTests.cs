/*
 * Checks the agent's local HTTP routes end to end through the shared client AgentFixture.Agent:
 * ping and the cross-domain policy, the next item for a duration in JSON, XML and HTML form, print
 * confirmation, OEM linking, log sending, public files, and restarting a stopped server. The tests
 * share the "Agent" collection fixture, so the reserved-items repository, the settings and the
 * image folder carry over from test to test. Each test therefore creates or removes the prints and
 * files it depends on. The constructor starts the server and clears the stored token before every
 * test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Model;
using RalneLin.Agent.Core.Repository;
using RalneLin.Agent.Core.Services;
using RalneLin.Models.Common;
using Xunit;

namespace RalneLin.Tests.Agent
{
    /// <summary>
    /// The agent's routes, asked of the HttpServer that IoC creates on 127.0.0.1:9090.
    /// </summary>
    [Collection("Agent")]
    public class RoutesTests
    {
        private readonly AgentFixture fixture;

        public RoutesTests(AgentFixture fixture)
        {
            this.fixture = fixture;
            // AppJobsTests, in the same collection, stops this server to free its port, so each
            // test starts it again.
            fixture.Get<HttpServer>().StartServer();
            // Every test here starts with no token left over from an earlier test.
            fixture.Settings.SetTokenApp(null);
        }

        [Fact]
        public async Task PingAndCrossDomainAnswer()
        {
            Assert.Equal("OK", await AgentFixture.Agent.GetStringAsync("/ping"));
            // The policy must come back as application/xml and allow every domain.
            var policy = await AgentFixture.Agent.GetAsync("/crossdomain.xml");
            Assert.Equal("application/xml", policy.Content.Headers.ContentType.MediaType);
            Assert.Contains("<allow-access-from domain=\"*\"", await policy.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task NextItemIsTheDefaultPlaceholderBeforeAnythingIsReserved()
        {
            // The repository is shared by the collection, so duration 17 is emptied first. With no
            // print stored, the agent answers with the placeholder, whose url is the display URL
            // taken from settings.
            fixture.Get<ReservedItemsRepository>().RemoveItem(17);
            var displayUrl = fixture.Settings.CurrentDisplay.GetDisplaysUrl(fixture.Settings);
            // With no version in the query or headers, the answer is JSON with lowercase keys.
            var json = JObject.Parse(await AgentFixture.Agent.GetStringAsync("/17"));
            Assert.Equal("placeholder", (string)json["type"]);
            Assert.Equal(displayUrl, (string)json["url"]);

            // Version 2.0 is sent once as a query parameter and once as a "version" header. Both
            // must switch the answer to XML with a Version element and an ItemType of Placeholder.
            foreach (var request in new[] { Get("/17?version=2.0"), Get("/17", ("version", "2.0")) })
            {
                var xml = XDocument.Parse(await (await AgentFixture.Agent.SendAsync(request)).Content.ReadAsStringAsync());
                Assert.Equal("2.0", xml.Root.Element("Version").Value);
                Assert.Equal("Placeholder", xml.Root.Element("Result").Element("ItemType").Value);
            }

            // The HTML index page also carries the display URL.
            Assert.Contains(displayUrl, await AgentFixture.Agent.GetStringAsync("/html/index.html"));

            // A version lower than every configured one is not this API's to answer.
            Assert.Equal(HttpStatusCode.NotFound, (await AgentFixture.Agent.GetAsync("/17?version=0.5")).StatusCode);
        }

        [Fact]
        public async Task AStoredPrintWhoseFileIsPresentIsTheNextItemInEveryForm()
        {
            Directory.CreateDirectory(fixture.Directories.Images);
            // Only the file's presence matters here, not its contents.
            File.WriteAllText(Path.Combine(fixture.Directories.Images, "ad16.jpg"), "jpg");
            // FileName is relative to the public files root and starts with the type's folder.
            // Duration 16 is the key that /16 looks up.
            var print = new ReservedPrint { Id = Guid.NewGuid(), Duration = 16, FileName = "image/ad16.jpg", Type = FileType.Image };
            fixture.Get<ReservedItemsRepository>().AddItem(print);
            // The expected confirm URL puts the print id in "N" form (32 hex digits, no hyphens)
            // and uses a capitalized Version=2.0 query.
            var confirmUrl = $"http://localhost:9090/confirm/16?printId={print.Id:N}&Version=2.0";

            var json = JObject.Parse(await AgentFixture.Agent.GetStringAsync("/16"));
            Assert.Equal("image", (string)json["type"]);
            // source is PublicFiles followed by "/" and the FileName, e.g. PublicFiles +
            // "/image/ad16.jpg".
            Assert.Equal(fixture.Directories.PublicFiles + "/image/ad16.jpg", (string)json["source"]);
            Assert.Equal(confirmUrl, (string)json["confirmUrl"]);

            var xml = XDocument.Parse(await AgentFixture.Agent.GetStringAsync("/16?version=2.0"));
            Assert.Equal("Advertisement", xml.Root.Element("Result").Element("ItemType").Value);

            // The HTML form uses a root-relative src and embeds the confirm URL HTML-encoded, so
            // each "&" appears as "&amp;".
            var page = await AgentFixture.Agent.GetStringAsync("/html/16");
            Assert.Contains("src=\"/image/ad16.jpg\"", page);
            Assert.Contains(WebUtility.HtmlEncode(confirmUrl), page);

            // JSON is sent as UTF-8, so a name with accents comes through whole.
            File.WriteAllText(Path.Combine(fixture.Directories.Images, "café.jpg"), "jpg");
            // Duration 19 keeps this print apart from the one stored at 16.
            fixture.Get<ReservedItemsRepository>().AddItem(new ReservedPrint { Id = Guid.NewGuid(), Duration = 19, FileName = "image/café.jpg", Type = FileType.Image });
            Assert.EndsWith("/image/café.jpg", (string)JObject.Parse(await AgentFixture.Agent.GetStringAsync("/19"))["source"]);
        }

        [Fact]
        public async Task ConfirmTakesOnlyAPrintId()
        {
            // Any well-formed GUID gets "OK", whether or not such a print is stored.
            Assert.Equal("OK", await AgentFixture.Agent.GetStringAsync($"/confirm/15?printId={Guid.NewGuid():N}"));
            // An id that does not parse gives 400, and the body quotes the rejected input.
            var bad = await AgentFixture.Agent.GetAsync("/confirm/15?printId=xyz");
            Assert.Equal(HttpStatusCode.BadRequest, bad.StatusCode);
            Assert.Equal("Could not parse print id: xyz", await bad.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task OemNeedsATokenAndAPairedDisplay()
        {
            // An empty token is rejected with 400. A non-empty token on this unpaired agent gets
            // 412 instead.
            var blank = await AgentFixture.Agent.PostAsync("/oem", new FormUrlEncodedContent(new Dictionary<string, string> { ["token"] = "" }));
            Assert.Equal(HttpStatusCode.BadRequest, blank.StatusCode);
            var unpaired = await AgentFixture.Agent.PostAsync("/oem", new FormUrlEncodedContent(new Dictionary<string, string> { ["token"] = "oem-1" }));
            Assert.Equal(HttpStatusCode.PreconditionFailed, unpaired.StatusCode);
            Assert.Equal("Display not configured", await unpaired.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task SendZipsTheLogs()
        {
            Assert.Equal("OK", await AgentFixture.Agent.GetStringAsync("/send"));
            // This cast holds only because the fixture resolves LogSenderService as a
            // TestLogSender, which exposes the file it was given as Sent.
            var sent = ((TestLogSender)fixture.Get<LogSenderService>()).Sent;
            // The zip is written inside the logs folder itself and still exists after sending.
            Assert.Equal(fixture.Directories.Logs, sent.DirectoryName);
            Assert.True(sent.Exists && sent.Extension == ".zip");
        }

        [Fact]
        public async Task PublicFilesAreServedWithTheirType()
        {
            Directory.CreateDirectory(fixture.Directories.Images);
            // Files in the images folder are served at /image/<name> with a content type taken
            // from the extension and their bytes unchanged. A missing name gives 404.
            File.WriteAllBytes(Path.Combine(fixture.Directories.Images, "pic.png"), new byte[] { 1, 2, 3 });
            var response = await AgentFixture.Agent.GetAsync("/image/pic.png");
            Assert.Equal("image/png", response.Content.Headers.ContentType.MediaType);
            Assert.Equal(new byte[] { 1, 2, 3 }, await response.Content.ReadAsByteArrayAsync());
            Assert.Equal(HttpStatusCode.NotFound, (await AgentFixture.Agent.GetAsync("/image/none.png")).StatusCode);
        }

        [Fact]
        public async Task AServerThatStopsAnsweringIsRestarted()
        {
            var server = fixture.Get<HttpServer>();
            Assert.True(await server.IsServerRunning());
            server.StopServer();
            Assert.False(await server.IsServerRunning());

            // This checks that the not-responding callback is bound to RestartServer. The test
            // then calls it directly, which must bring the stopped server back.
            Assert.Equal(nameof(HttpServer.RestartServer), server.OnServerNotResponding.Method.Name);
            server.OnServerNotResponding();
            Assert.True(await server.IsServerRunning());
        }

        /// <summary>
        /// Builds a GET with at most one extra header. The default tuple has a null name, so no
        /// header is added.
        /// </summary>
        private static HttpRequestMessage Get(string uri, (string name, string value) header = default)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            if (header.name != null)
            {
                request.Headers.Add(header.name, header.value);
            }
            return request;
        }
    }
}
