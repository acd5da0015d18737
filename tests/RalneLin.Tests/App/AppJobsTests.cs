/*
 * Runs the Android agent app as a separate process through AppProcess against the shared API
 * server. The test drives the app with text commands (tap, toggle, js, broadcast, dialog, crash
 * and others) and reads back its output lines, screen dumps and logcat. Each test instance gets
 * its own temporary data folder, which Dispose deletes; every launch reuses it, so a relaunch sees
 * what the last run stored. Paired seeds that folder with a settings.json holding a token from a
 * real pairing, so the app starts paired. Tests read AppProcess.Pings as whether the app's HTTP
 * service is running, and AppProcess.Until polls a condition until it holds.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Tests.Agent;
using Xunit;

namespace RalneLin.Tests.App
{
    /// <summary>
    /// The app's jobs, each run from the launcher against the stand-in server, one app process per
    /// launch (the app keeps static state). The app's HTTP server takes 127.0.0.1:9090, so these
    /// share the collection of the agent's in-process server and stop that one first.
    /// </summary>
    [Collection("Agent")]
    public class AppJobsTests : IDisposable
    {
        /// <summary>
        /// Matches a pin shown on screen: a TextView holding exactly six digits in quotes.
        /// </summary>
        private const string Pin = "^TextView \"\\d{6}\"$";
        private readonly ApiServer server;
        /// <summary>
        /// xUnit creates one instance per test, so each test gets a fresh folder that acts as the
        /// device's storage.
        /// </summary>
        private readonly string data = Directory.CreateTempSubdirectory("ralnelin-device-").FullName;

        public AppJobsTests(AgentFixture fixture)
        {
            // Frees the port for the app's own HTTP server.
            fixture.Get<HttpServer>().StopServer();
            server = fixture.Server;
        }

        public void Dispose() => Directory.Delete(data, true);

        /// <summary>
        /// Each call starts a new process on the same data folder and server URL.
        /// </summary>
        private AppProcess Launch() => new AppProcess(data, server.Url);

        /// <summary>
        /// A display paired on the server, stored as the app keeps it.
        /// </summary>
        private async Task Paired()
        {
            // The token comes from a full pairing on the server, so the app's calls are accepted.
            var (_, token) = await server.PairDisplay("Lobby", "Acme");
            Directory.CreateDirectory(AppProcess.FilesDir(data));
            // Writes the settings in the shape the app reads them: the token plus the current
            // display, with GenerateLogs turned on so log files are produced.
            File.WriteAllText(Path.Combine(AppProcess.FilesDir(data), "settings.json"), JsonConvert.SerializeObject(new
            {
                TokenApp = token,
                CurrentDisplay = new { Name = "Lobby", Company = "Acme", GenerateLogs = true }
            }));
        }

        [Fact]
        public async Task FirstStartAsksPermissionAndShowsPinQrAndLink_OrCannotConnect()
        {
            using (var app = Launch())
            {
                Assert.Contains("Permission: android.permission.READ_EXTERNAL_STORAGE granted", app.Lines);
                // ScreenWith waits for a screen whose named element matches the pattern and
                // returns the screen's elements by name.
                var screen = await app.ScreenWith("pinText", Pin);
                Assert.Equal($"TextView \"To pair this display, enter the code above at {server.Url}\"", screen["agentLink"]);
                Assert.StartsWith("TextView gone", screen["messageText"]);
                // The qrCode element names the image file's path. Only the file's first four bytes
                // are compared.
                var qr = File.ReadAllBytes(Regex.Match(screen["qrCode"], "^ImageView image (.+)$").Groups[1].Value);
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, qr.Take(4));
                app.Send("js GetDisplayJson");
                // With no display stored, GetDisplayJson returns an empty JSON string.
                Assert.Equal("JS: \"\"", await app.Next("JS: "));
            }

            // Starting and stopping a listener on port 0 gives a loopback port that is free at
            // this moment, so the URL below points at nothing.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            listener.Stop();
            using (var down = new AppProcess(data, "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port))
            {
                var screen = await down.ScreenWith("messageText", "^TextView \"Cannot connect to the server");
                // When the server cannot be reached, the link is hidden and the message is shown
                // instead.
                Assert.StartsWith("TextView gone", screen["agentLink"]);
            }
        }

        [Fact]
        public async Task PairingSwitchesToManageByItself_AndARestartOpensManageWithTheServiceRunning()
        {
            using (var app = Launch())
            {
                // Takes the six digits out of the pin element's text.
                var pin = Regex.Match((await app.ScreenWith("pinText", Pin))["pinText"], "\\d{6}").Value;
                await server.ConfirmPin(pin, "Lobby", "Acme");

                // The longer wait value of 25 leaves time for the app to notice the confirmation
                // made on the server.
                var screen = await app.ScreenWith("displayName", "\"Lobby\"", 25);
                Assert.Equal("TextView \"por Acme\"", screen["displayInstitutionName"]);
                Assert.False(screen.ContainsKey("pinText"));
                app.Send("quit");
                // Quitting and waiting for the exit makes the next launch a real restart on the
                // same data.
                app.WaitForExit();
            }

            using (var restarted = Launch())
            {
                Assert.Equal("TextView \"Lobby\"", (await restarted.Screen())["displayName"]);
                // The toggle only reads as checked once the service answers.
                await AppProcess.Until(AppProcess.Pings);
                Assert.StartsWith("ToggleButton checked", (await restarted.Screen())["manageAgentButton"]);
            }
        }

        [Fact]
        public async Task ServerToggleStopsAndStartsTheHttpService()
        {
            await Paired();
            using var app = Launch();
            // A paired app starts with the service running.
            await app.ScreenWith("manageAgentButton", "^ToggleButton checked");

            app.Send("toggle manageAgentButton");
            await app.ScreenWith("manageAgentButton", "unchecked");
            // With the toggle off, the service no longer answers.
            Assert.False(await AppProcess.Pings());

            app.Send("toggle manageAgentButton");
            // Starting the service again first posts its notification.
            Assert.StartsWith("Notification: ralneLin Agent", await app.Next("Notification: "));
            await AppProcess.Until(AppProcess.Pings);
            await app.ScreenWith("manageAgentButton", "^ToggleButton checked");
        }

        [Fact]
        public async Task SendLogsSharesTheLogsZipByEmail_WithTheButtonDisabled()
        {
            await Paired();
            using var app = Launch();
            app.Send("tap buttonDebug");

            var share = await app.Next("Activity: ");
            Assert.Contains("act=android.intent.action.SEND typ=application/zip", share);
            Assert.Contains("android.intent.extra.EMAIL=[support@vendor.example]", share);
            // The zip's name is taken from the content URI in the share intent. The file lives in
            // the app's logs folder.
            var name = Regex.Match(share, "STREAM=content://com.ralnelin.agent2.fileprovider/logs/([^ ,}]+\\.zip)").Groups[1].Value;
            using (var zip = ZipFile.OpenRead(Path.Combine(AppProcess.LogsDir(data), name)))
            {
                Assert.Contains(zip.Entries, e => e.Name.StartsWith("Main-"));
            }
            // The button stays disabled after the share.
            Assert.StartsWith("Button disabled", (await app.Screen())["buttonDebug"]);
        }

        [Fact]
        public async Task ClearDataAsksFirst_ThenWipesTheDataAndEnds_AndTheNextStartIsUnpaired()
        {
            await Paired();
            using (var app = Launch())
            {
                app.Send("tap clearDisplayButton");
                Assert.Equal("Dialog: Are you sure you want to clear the data?", await app.Next("Dialog: "));
                // Answering no leaves the display and settings.json in place.
                app.Send("dialog no");
                Assert.Equal("TextView \"Lobby\"", (await app.Screen())["displayName"]);
                Assert.True(File.Exists(Path.Combine(AppProcess.FilesDir(data), "settings.json")));

                app.Send("tap clearDisplayButton");
                await app.Next("Dialog: ");
                app.Send("dialog yes");
                // Answering yes ends the process and removes the whole files folder.
                app.WaitForExit();
                Assert.False(Directory.Exists(AppProcess.FilesDir(data)));
            }

            using (var next = Launch())
            {
                // With the data wiped, the next start behaves as a first start: permission, then
                // pin.
                Assert.Contains("Permission: android.permission.READ_EXTERNAL_STORAGE granted", next.Lines);
                await next.ScreenWith("pinText", Pin);
            }
        }

        [Fact]
        public async Task BootShowsStartingAndOpensMainActivity_PackageReplacedShowsTheUpdate()
        {
            using var app = Launch();
            app.Send("broadcast android.intent.action.BOOT_COMPLETED");
            Assert.Equal("Toast: ralneLin Agent is starting", await app.Next("Toast: "));
            // "taken by 1" shows the broadcast reached one receiver.
            Assert.EndsWith("taken by 1", await app.Next("Broadcast: "));
            // The new MainActivity schedules its process check, as the first one did.
            await AppProcess.Until(() => Task.FromResult(app.Logcat.Count(l => l.Contains("CheckAgentProcessReceiver")) == 2));
            await app.ScreenWith("pinText", Pin);

            app.Send("broadcast android.intent.action.MY_PACKAGE_REPLACED");
            Assert.Equal("Toast: ralneLin agent updated", await app.Next("Toast: "));
        }

        [Fact]
        public async Task ProcessCheckIsScheduled45sAfterMainActivityStarts_AndFindsTheAgentRunning()
        {
            using var app = Launch();
            await AppProcess.Until(() => Task.FromResult(app.Logcat.Any(l => l.Contains("AlarmManager"))));
            // Exactly one alarm line is logged. Its delay must match 4[45]\d{3}, i.e. 44000–45999
            // ms, aimed at CheckAgentProcessReceiver.
            Assert.Matches("set RtcWakeup in 4[45]\\d{3} ms: .*cmp=com.ralnelin.agent2/RalneLin.AndroidAgent.CheckAgentProcessReceiver", Assert.Single(app.Logcat, l => l.Contains("AlarmManager")));

            // Sends the check broadcast at once instead of waiting for the alarm.
            app.Send("broadcast -n RalneLin.AndroidAgent.CheckAgentProcessReceiver");
            Assert.EndsWith("taken by 1", await app.Next("Broadcast: "));
            await app.ScreenWith("pinText", Pin);
            Assert.False(app.HasExited);
            // Finding the agent running, the check starts no activity and leaves the process up.
            Assert.DoesNotContain(app.Lines, l => l.StartsWith("Activity: "));
        }

        [Fact]
        public async Task CrashSchedulesMainActivity10sLaterAndEndsTheProcess()
        {
            using var app = Launch();
            await app.ScreenWith("pinText", Pin);
            // Times the gap between the crash and the restarted process.
            var watch = Stopwatch.StartNew();
            app.Send("crash");

            var alarm = await app.Next("Alarm: ");
            // The alarm restarts MainActivity with crash=True after 9000–10000 ms, matched as
            // 9\d{3} or 10000.
            Assert.Matches("cmp=com.ralnelin.agent2/RalneLin.AndroidAgent.MainActivity extras={crash=True} } in (9\\d{3}|10000) ms$", alarm);
            await app.Next("Process: ", 20);
            // The elapsed time from the crash to the "Process: " line must fall between 9.5 and 20
            // s.
            Assert.InRange(watch.Elapsed.TotalSeconds, 9.5, 20);
            // After the scheduled start, the same handle shows the pin screen again.
            await app.ScreenWith("pinText", Pin);
        }

        [Fact]
        public async Task ThirdPartyMarkerSkipsThePermission_AndWithATokenHandsOverToTheHomeScreen()
        {
            Directory.CreateDirectory(AppProcess.FilesDir(data));
            // An empty marker file in the files folder switches the app to third-party pairing.
            File.WriteAllText(Path.Combine(AppProcess.FilesDir(data), "GenericThirdParty"), "");
            using (var app = Launch())
            {
                Assert.Equal("Toast: Usando pareamento integrado com o CMS", await app.Next("Toast: "));
                await app.ScreenWith("pinText", Pin);
                // In this mode no permission is asked.
                Assert.DoesNotContain(app.Lines, l => l.StartsWith("Permission: "));
            }

            await Paired();
            using (var paired = Launch())
            {
                await paired.Next("Toast: Usando pareamento integrado com o CMS");
                // With a token stored, the app hands over to the home screen intent instead of
                // showing its own screen.
                Assert.Equal("Activity: Intent { act=android.intent.action.MAIN cat=[android.intent.category.HOME] flg=0x4000000 }", await paired.Next("Activity: "));
            }
        }

        [Fact]
        public async Task JavaScriptBridgeStoresTheDisplayAndDrivesTheService()
        {
            await Paired();
            using var app = Launch();
            async Task<string> Js(string call)
            {
                app.Send("js " + call);
                // Drops the leading "JS: ", which is 4 characters.
                return (await app.Next("JS: ")).Substring(4);
            }

            // GetDisplayJson returns a JSON string whose content is itself JSON, so it is decoded
            // twice.
            Assert.Equal("Acme", (string)JObject.Parse(JsonConvert.DeserializeObject<string>(await Js("GetDisplayJson")))["company"]);
            await Js("StopRalneLinService");
            Assert.Equal("false", await Js("IsBackgroundServiceStarted"));
            await app.ScreenWith("manageAgentButton", "unchecked");
            Assert.False(await AppProcess.Pings());
            await Js("StartRalneLinService");
            Assert.Equal("true", await Js("IsBackgroundServiceStarted"));
            await app.ScreenWith("manageAgentButton", "^ToggleButton checked");

            // A new display while the service runs: stored, shown, and the service restarted.
            await Js(JsonConvert.SerializeObject(new[] { "{\"Name\":\"Hall\",\"Company\":\"Beta\",\"TokenApp\":\"t2\"}", "" }).Insert(0, "SetToken "));
            await app.ScreenWith("displayInstitutionName", "\"por Beta\"");
            // Storing a new display while the service runs stops it and then starts it again, so
            // both states are awaited in turn.
            await AppProcess.Until(async () => await Js("IsBackgroundServiceStarted") == "false");
            await AppProcess.Until(async () => await Js("IsBackgroundServiceStarted") == "true");
            var display = JObject.Parse(JsonConvert.DeserializeObject<string>(await Js("GetDisplayJson")));
            Assert.Equal("t2", (string)display["tokenApp"]);
            Assert.Equal("Beta", (string)display["company"]);
        }

        [Fact]
        public async Task LowMemoryAndTrimMemoryRunTheirCollectionsAndLogThem()
        {
            using var app = Launch();
            app.Send("lowmemory");
            app.Send("trim Complete");
            // Each command logs one "GC Completed - TotalMemory" line, so the count across all
            // Main-*.log files must reach 2.
            await AppProcess.Until(() => Task.FromResult(Directory.GetFiles(AppProcess.LogsDir(data), "Main-*.log")
                .Sum(log => Regex.Matches(File.ReadAllText(log), "GC Completed - TotalMemory").Count) == 2));
        }
    }
}
