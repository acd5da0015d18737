/*
 * Runs the agent's jobs that call the network's API server (fixture.Server, an ApiServer child
 * process) and checks both sides: what the agent stores and serves, and what the server records,
 * as read through Describe. Most tests first call Pair, which pairs a display on the server,
 * stores its token and then refreshes the display info with that token, so later calls are
 * authorized. Pairing itself is tested through PairCodeService, whose status callback fills a
 * BlockingCollection that Next reads with a 20 s timeout. Background downloads and syncs are
 * awaited with AgentFixture.WaitFor. Fixed sleeps are used only where a test checks that nothing
 * happens.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Repository;
using RalneLin.Agent.Core.Services;
using RalneLin.Agent.Core.Tasks;
using RalneLin.Models.Ads;
using RalneLin.Models.Common;
using RalneLin.Models.Displays;
using Refit;
using Xunit;
using static RalneLin.Agent.Core.Services.PairCodeService;

namespace RalneLin.Tests.Agent
{
    /// <summary>
    /// The jobs that talk to the network's server, against its stand-in.
    /// </summary>
    [Collection("Agent")]
    public class ServerJobsTests
    {
        private readonly AgentFixture fixture;

        public ServerJobsTests(AgentFixture fixture)
        {
            this.fixture = fixture;
            // AppJobsTests stops this server, and several jobs here are reached through the
            // agent's routes, so it is started for every test.
            fixture.Get<HttpServer>().StartServer();
        }

        [Fact]
        public async Task PairingReportsThePinAndStoresTheTokenAndDisplayOnceItIsConfirmed()
        {
            fixture.Settings.SetTokenApp(null);
            // Each PairCodeService below gets its dependencies from this new scope.
            using (var scope = IoC.NewScope(IoC.Services))
            {
                // Statuses arrive through the Options callback, in the order the service reports
                // them.
                var statuses = new BlockingCollection<PairCodeStatus>();
                using (var service = NewPairCodeService(scope, statuses))
                {
                    service.Start();
                    // A plain start reports NewPairCode once and exposes an all-digit code.
                    Assert.Equal(PairCodeStatus.NewPairCode, Next(statuses));
                    Assert.Matches("^\\d+$", service.PairCode);
                }

                // An expired (or unknown) pin gives a new one.
                using (var service = NewPairCodeService(scope, statuses = new BlockingCollection<PairCodeStatus>()))
                {
                    service.Start("000000");
                    // Two NewPairCode statuses are expected here, and the final code differs from
                    // the one passed in.
                    Assert.Equal(PairCodeStatus.NewPairCode, Next(statuses));
                    Assert.Equal(PairCodeStatus.NewPairCode, Next(statuses));
                    Assert.NotEqual("000000", service.PairCode);
                }

                // The pin is confirmed on the server before the service starts with it, so the
                // service can finish pairing: NewPairCode, then Done.
                var pin = await fixture.Server.NewPin();
                await fixture.Server.ConfirmPin(pin, "Lobby", "ACME");
                using (var service = NewPairCodeService(scope, statuses = new BlockingCollection<PairCodeStatus>()))
                {
                    service.Start(pin);
                    Assert.Equal(PairCodeStatus.NewPairCode, Next(statuses));
                    Assert.Equal(PairCodeStatus.Done, Next(statuses));
                }
                // On Done, the token and the confirmed display name are written to the shared
                // settings.
                Assert.False(string.IsNullOrWhiteSpace(fixture.Settings.TokenApp));
                Assert.Equal("Lobby", fixture.Settings.CurrentDisplay.Name);

                // An API client aimed at loopback port 9, where nothing is expected to answer, is
                // passed as an extra constructor part. The code request therefore fails and
                // reports ErrorGettingPairCode.
                using (var service = NewPairCodeService(scope, statuses = new BlockingCollection<PairCodeStatus>(),
                    RestService.For<IRalneLinApiV1>("http://127.0.0.1:9")))
                {
                    service.Start();
                    Assert.Equal(PairCodeStatus.ErrorGettingPairCode, Next(statuses));
                }
            }
        }

        /// <summary>
        /// Options (Android platform, with the collection's Add as callback) is passed first,
        /// followed by any extra parts. ActivatorUtilities matches these to constructor parameters
        /// by type and resolves the rest from the scope.
        /// </summary>
        private static PairCodeService NewPairCodeService(IServiceScope scope, BlockingCollection<PairCodeStatus> statuses, params object[] parts)
            => ActivatorUtilities.CreateInstance<PairCodeService>(scope.ServiceProvider,
                parts.Prepend(new Options(DisplayPlatformType.Android, statuses.Add)).ToArray());

        [Fact]
        public async Task AnAdIsReservedDownloadedShownAndConfirmed()
        {
            var displayId = await Pair();
            var bytes = new byte[] { 0xFF, 0xD8, 1, 2, 3 };
            // Publishes the file on the server under ads/15, where the reservation for duration 15
            // finds it.
            fixture.Server.AddFile("ads", 15, "ad15.jpg", bytes);
            var repository = fixture.Get<ReservedItemsRepository>();
            // Clears any print stored at 15, so the first request finds nothing stored.
            repository.RemoveItem(15);
            var file = Path.Combine(fixture.Directories.Images, "ad15.jpg");

            // The first requests find nothing stored: their reservations download the file.
            Assert.Equal("placeholder", (string)(await GetItem(15))["type"]);
            // Keeps asking /15 until the download has written the file into the images folder.
            await AgentFixture.WaitFor(() => GetItem(15).Result != null && File.Exists(file));
            Assert.Equal(bytes, File.ReadAllBytes(file));

            // With the file present, the next reservation stores the print, which /15 then gives.
            await AgentFixture.WaitFor(() => GetItem(15).Result["type"].ToString() == "image");
            // TryGetItemByDuration returns an option, and here it must hold the stored print.
            var print = repository.TryGetItemByDuration(15).Value;
            Assert.Equal("image/ad15.jpg", print.FileName);

            Assert.Equal("OK", await AgentFixture.Agent.GetStringAsync($"/confirm/15?printId={print.Id:N}"));
            // Confirming removes the print. The wait ends once duration 15 holds no print or a
            // different one.
            await AgentFixture.WaitFor(() => repository.TryGetItemByDuration(15).Match(p => p.Id != print.Id, () => true));
            // The server's record must show a PlayedAt time for exactly this print id.
            var prints = (JArray)(await fixture.Server.Describe(displayId))["Prints"];
            Assert.NotNull(prints.Single(p => (Guid)p["Id"] == print.Id)["PlayedAt"]?.ToObject<DateTime?>());

            // The display's token is a secret: it is not written to the logs.
            foreach (var log in Directory.GetFiles(fixture.Directories.Logs, "*.log"))
            {
                // Every .log file in the logs folder is searched for the current token.
                Assert.DoesNotContain(fixture.Settings.TokenApp, File.ReadAllText(log));
            }
        }

        [Fact]
        public async Task DownloadedAdFilesAreCheckedByChecksumElseByLength()
        {
            await Pair();
            var manager = fixture.Get<IAdFileManager>();
            fixture.Server.AddFile("ads", 45, "checked.png", new byte[] { 1, 2, 3, 4 });
            // The server serves published files at /files/<kind>/<seconds>/<name>.
            var uri = new Uri(fixture.Server.Url + "/files/ads/45/checked.png");
            // The first file of a type also makes its folder.
            if (Directory.Exists(fixture.Directories.Videos)) Directory.Delete(fixture.Directories.Videos, true);

            // The given checksum does not match the served bytes, so the file is not kept in the
            // images folder.
            await manager.AddAdToDownloadQueueIfNew(new AdvertisementAgentViewModel { FileUri = uri, Checksum = "0123456789ABCDEF0123456789ABCDEF" });
            Assert.False(File.Exists(Path.Combine(fixture.Directories.Images, "checked.png")));

            // Without a checksum, the file is checked by its length and kept. It goes to the
            // videos folder because Type is Video, which also recreates the folder deleted above.
            await manager.AddAdToDownloadQueueIfNew(new AdvertisementAgentViewModel { FileUri = uri, Type = FileType.Video });
            Assert.True(File.Exists(Path.Combine(fixture.Directories.Videos, "checked.png")));

            // No checksum and no length: accepted as it came.
            await manager.AddAdToDownloadQueueIfNew(new AdvertisementAgentViewModel { FileUri = new Uri("http://127.0.0.1:9090/ping") });
            // The saved name is the URI's last segment, "ping". The file lands in images, and its
            // content is the route's "OK".
            Assert.Equal("OK", File.ReadAllText(Path.Combine(fixture.Directories.Images, "ping")));

            // A file the server does not have is tried again later, not at once without end.
            var missing = manager.AddAdToDownloadQueueIfNew(new AdvertisementAgentViewModel { FileUri = new Uri(fixture.Server.Url + "/files/ads/45/none.png") });
            // The task is not awaited directly: it must win the race against a 10 s delay, so a
            // call that retried at once without end would fail here.
            Assert.Same(missing, await Task.WhenAny(missing, Task.Delay(TimeSpan.FromSeconds(10))));
        }

        [Fact]
        public async Task PingSendsDeviceInfoAndKeepsThePlaceholdersInSync()
        {
            var displayId = await Pair();
            // AddFile returns the server-side path, which is deleted later to drop the
            // placeholder.
            var placeholder = fixture.Server.AddFile("placeholders", 20, "ph20.png", new byte[] { 9, 8, 7 });
            // This is where the agent keeps its synced copy of placeholder 20.
            var local = Path.Combine(fixture.Directories.PlaceholderFiles, "ph20.png");
            await fixture.Get<PingTask>().TryExecuteAsync();

            // The server keeps every ping; the last one is the ping just sent.
            var ping = (JObject)((JArray)(await fixture.Server.Describe(displayId))["Pings"]).Last();
            // The device info comes from the fixture's TestDeviceInfoProvider under the key
            // "test".
            Assert.Equal("TestDeviceInfoProvider", (string)ping["DeviceInfo"]["test"]);
            await AgentFixture.WaitFor(() => fixture.Get<PlaceholderRepository>().TryGetActivePlaceholder(20).Result.IsSome);
            var item = await GetItem(20);
            // Once synced, /20 answers with the placeholder, sourced under
            // PublicFiles/placeholders.
            Assert.Equal(("placeholder", fixture.Directories.PublicFiles + "/placeholders/ph20.png"), ((string)item["type"], (string)item["source"]));

            // A placeholder the server dropped is deleted; RequestLogs uploads the zipped logs.
            File.Delete(placeholder);
            // Setting requestLogs on the display's server page makes the next ping upload the
            // logs.
            await fixture.Server.Client.PostAsync("/displays/" + displayId,
                new FormUrlEncodedContent(new Dictionary<string, string> { ["requestLogs"] = "true" }));
            await fixture.Get<PingTask>().TryExecuteAsync();
            // The ping that follows must delete the local copy of the dropped placeholder and
            // record exactly one log upload.
            await AgentFixture.WaitFor(() => !File.Exists(local));
            Assert.Single((JArray)(await fixture.Server.Describe(displayId))["Logs"]);
        }

        [Fact]
        public async Task CleanupDeletesOnlyTheAdFilesThatNoAdUses()
        {
            await Pair();
            // Publishing used30.mp4 under ads/30 makes this file one that an ad uses.
            fixture.Server.AddFile("ads", 30, "used30.mp4", new byte[] { 1 });
            Directory.CreateDirectory(fixture.Directories.Videos);
            var used = Path.Combine(fixture.Directories.Videos, "used30.mp4");
            var unused = Path.Combine(fixture.Directories.Videos, "unused.mp4");
            File.WriteAllText(used, "v");
            File.WriteAllText(unused, "v");

            // One cleanup run keeps the file an ad uses and deletes the other.
            await fixture.Get<CheckAdvertisementFileTask>().TryExecuteAsync();
            Assert.True(File.Exists(used));
            Assert.False(File.Exists(unused));

            // A server that fails every attempt deletes nothing.
            File.WriteAllText(unused, "v");
            // With an unknown token every call to the server fails, so the file written again just
            // above must survive.
            fixture.Settings.SetTokenApp("unknown-token");
            await fixture.Get<CheckAdvertisementFileTask>().TryExecuteAsync();
            Assert.True(File.Exists(unused));
        }

        [Fact]
        public async Task OemLinksThePairedDisplay()
        {
            await Pair();
            // With a paired display, the OEM route answers 204 No Content.
            var response = await AgentFixture.Agent.PostAsync("/oem", new FormUrlEncodedContent(new Dictionary<string, string> { ["token"] = "oem-7" }));
            Assert.Equal(HttpStatusCode.NoContent, response.StatusCode);
            // The server lists the OEM tokens linked to this agent's token, and "oem-7" must be
            // among them.
            var links = JArray.Parse(await fixture.Server.Client.GetStringAsync($"/api/agent/{fixture.Settings.TokenApp}/oem"));
            Assert.Contains("oem-7", links.Values<string>());
        }

        [Fact]
        public async Task WithoutATokenNothingIsAskedOfTheServer()
        {
            var displayId = await Pair();
            // This is the ping count before the token is removed.
            var pings = ((JArray)(await fixture.Server.Describe(displayId))["Pings"]).Count;
            fixture.Settings.SetTokenApp(null);
            Directory.CreateDirectory(fixture.Directories.Images);
            var unused = Path.Combine(fixture.Directories.Images, "kept.jpg");
            // Cleanup would delete this file if it reached the server.
            File.WriteAllText(unused, "i");

            // A reservation would download this ad if it reached the server.
            fixture.Server.AddFile("ads", 18, "ad18.jpg", new byte[] { 1 });

            await fixture.Get<PingTask>().TryExecuteAsync();
            await fixture.Get<CheckAdvertisementFileTask>().TryExecuteAsync();
            await GetItem(18);
            // A fixed wait gives any background work started by /18 time to show up, since the
            // checks below expect nothing to happen.
            await Task.Delay(1000);
            Assert.Equal(pings, ((JArray)(await fixture.Server.Describe(displayId))["Pings"]).Count);
            Assert.True(File.Exists(unused));
            Assert.False(File.Exists(Path.Combine(fixture.Directories.Images, "ad18.jpg")));
        }

        private async Task<int> Pair()
        {
            // Pairs a new display named "Hall" on the server and stores its token. The display
            // info is then refreshed with that token and stored. Returns the server's display id
            // for use with Describe.
            var (displayId, token) = await fixture.Server.PairDisplay("Hall", "ACME");
            fixture.Settings.SetTokenApp(token);
            fixture.Settings.SetDisplay(await fixture.Get<IRalneLinApiOld>().RefreshInfo(null));
            return displayId;
        }

        /// <summary>
        /// Fetches the JSON form of the next item for the given duration.
        /// </summary>
        private static async Task<JObject> GetItem(short duration)
            => JObject.Parse(await AgentFixture.Agent.GetStringAsync("/" + duration));

        private static PairCodeStatus Next(BlockingCollection<PairCodeStatus> statuses)
        {
            // Waits up to 20 s for the next status and fails the test if none comes.
            Assert.True(statuses.TryTake(out var status, TimeSpan.FromSeconds(20)));
            return status;
        }
    }
}
