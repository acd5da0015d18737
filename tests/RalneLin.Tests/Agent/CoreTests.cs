/*
 * Tests the agent's core against the shared fixture: its container, the rules by which reserved
 * prints are handed out, how download items are built and retried, and how placeholders, print
 * logs, settings and exception data are kept. Tests needing a clean slate build their own
 * repository or settings over a fresh root from NewDirectories, then build the object again over
 * the same root to check what reached disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using RalneLin.Agent.Core.Exceptions;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Infrastructure.Messaging;
using RalneLin.Agent.Core.Model;
using RalneLin.Agent.Core.Repository;
using RalneLin.Agent.Core.Services;
using RalneLin.Agent.Core.Tasks;
using RalneLin.Models.Common;
using RalneLin.Models.Displays;
using RalneLin.Models.Placeholders;
using Xunit;

namespace RalneLin.Tests.Agent
{
    [Collection("Agent")]
    public class CoreTests
    {
        private readonly AgentFixture fixture;

        public CoreTests(AgentFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void TheContainerResolvesWhatTheMiddlewaresTasksAndServicesAsk()
        {
            // Resolved from a new scope, as a request or task would be; any missing registration
            // makes GetRequiredService throw and fails the test.
            using (var scope = IoC.NewScope(IoC.Services))
            {
                var services = scope.ServiceProvider;
                Assert.NotNull(services.GetRequiredService<AdvertisementService>());
                Assert.NotNull(services.GetRequiredService<ReserveItemService>());
                Assert.NotNull(services.GetRequiredService<OEMService>());
                Assert.NotNull(services.GetRequiredService<CustomPlaceholderManager>());
                Assert.NotNull(services.GetRequiredService<LogSenderService>());
                Assert.NotNull(services.GetRequiredService<TaskManager>());
                Assert.NotNull(services.GetRequiredService<HttpServer>());
                // ActivatorUtilities uses the Options given here for the matching constructor
                // parameter and resolves every other one from the scope, so this checks
                // PairCodeService's other dependencies are registered.
                Assert.NotNull(ActivatorUtilities.CreateInstance<PairCodeService>(services,
                    new PairCodeService.Options(DisplayPlatformType.Android, _ => { })));
            }
        }

        [Fact]
        public async Task LocalPrintsExpireAfterThreeHoursAreConfirmedOnceAndGiveUpAfterThreeAttempts()
        {
            var repository = fixture.Get<ReservedItemsRepository>();
            using (var scope = IoC.NewScope(IoC.Services))
            {
                var service = scope.ServiceProvider.GetRequiredService<AdvertisementService>();

                // A confirmed print is handed out no more; the reservation it starts frees its slot.
                repository.AddItem(new ReservedPrint { Id = Guid.NewGuid(), Duration = 33, Confirmed = true });
                // Duration 33 holds a print already confirmed: nothing is returned, and the slot's
                // removal is polled for with WaitFor rather than asserted at once.
                Assert.True(service.GetNextPrint(33, TemplateType.Normal, "1.0").IsNone);
                await AgentFixture.WaitFor(() => repository.TryGetItemByDuration(33).IsNone);

                // A fresh print with no PrintDate is handed out, its AttemptPrint goes from 0 to 1
                // on the same object, and it stays in the repository.
                var fresh = new ReservedPrint { Id = Guid.NewGuid(), Duration = 34, FileName = "image/a.jpg" };
                repository.AddItem(fresh);
                Assert.Equal(fresh.Id, service.GetNextPrint(34, TemplateType.Normal, "1.0").Value.Id);
                Assert.Equal(1, fresh.AttemptPrint);
                Assert.True(repository.TryGetItemByDuration(34).IsSome);

                // Printed four hours ago, past the three hours of the test's name: the print is
                // still returned this once but removed from the repository.
                repository.AddItem(new ReservedPrint { Id = Guid.NewGuid(), Duration = 31, PrintDate = DateTime.UtcNow.AddHours(-4) });
                Assert.True(service.GetNextPrint(31, TemplateType.Normal, "1.0").IsSome);
                Assert.True(repository.TryGetItemByDuration(31).IsNone);

                // Three attempts already made: nothing is returned and the print is removed.
                repository.AddItem(new ReservedPrint { Id = Guid.NewGuid(), Duration = 32, PrintDate = DateTime.UtcNow, AttemptPrint = 3 });
                Assert.True(service.GetNextPrint(32, TemplateType.Normal, "1.0").IsNone);
                Assert.True(repository.TryGetItemByDuration(32).IsNone);
            }
        }

        [Fact]
        public void DownloadItemsResolveTheirUrlNameAndFolder()
        {
            var manager = fixture.Get<DownloadManager>();
            // The relative URI resolves against the API endpoint the fixture set to Server.Url;
            // the query stays in Url but not in FileName, which is "a.jpg".
            var item = manager.CreateDownloadItem(new Uri("/files/a.jpg?v=2", UriKind.Relative), FileType.Image, FilePath.Advertisements);
            Assert.Equal(new Uri(fixture.Server.Url + "/files/a.jpg?v=2"), item.Url);
            Assert.Equal("a.jpg", item.FileName);

            // The same file for the same folder is the same download, from whatever URL.
            Assert.Equal(item, manager.CreateDownloadItem(new Uri("http://other/a.jpg"), FileType.Image, FilePath.Advertisements));
            // The same file name under Placeholders is another download, as the folder is part of
            // the identity.
            Assert.NotEqual(item, manager.CreateDownloadItem(new Uri("http://other/a.jpg"), FileType.Image, FilePath.Placeholders));

            Directory.CreateDirectory(fixture.Directories.Images);
            // Once a.jpg is written into Images, the item counts as present and QueueItem succeeds
            // with true.
            File.WriteAllText(Path.Combine(fixture.Directories.Images, "a.jpg"), "jpg");
            Assert.True(manager.FileExists(item));
            Assert.True(manager.QueueItem(item).GetSuccessOrThrow());

            Directory.CreateDirectory(fixture.Directories.PlaceholderFiles);
            File.WriteAllText(Path.Combine(fixture.Directories.PlaceholderFiles, "p.png"), "png");
            // Placeholder images are looked for in PlaceholderFiles, not Images.
            Assert.True(manager.FileExists(manager.CreateDownloadItem(new Uri("http://h/p.png"), FileType.Image, FilePath.Placeholders)));

            // For a file type of Other bound for Advertisements, and for an image bound for
            // Displays, GetSuccessOrThrow on QueueItem's result throws ArgumentException.
            Assert.Throws<ArgumentException>(() => manager.QueueItem(
                manager.CreateDownloadItem(new Uri("http://h/x.bin"), FileType.Other, FilePath.Advertisements)).GetSuccessOrThrow());
            Assert.Throws<ArgumentException>(() => manager.QueueItem(
                manager.CreateDownloadItem(new Uri("http://h/x.jpg"), FileType.Image, FilePath.Displays)).GetSuccessOrThrow());
        }

        [Fact]
        public async Task AFailedDownloadIsTriedAgainOnlyAfterADelay()
        {
            var handler = new NotFoundHandler();
            // Its own manager, over an HttpClient whose handler answers 404 to everything, so
            // nothing reaches the stub server.
            using (var manager = new DownloadManager(fixture.Directories, NullLogger<DownloadManager>.Instance, new HttpClient(handler),
                                                     fixture.Settings, fixture.Get<IMessageDispatcher>()))
            {
                manager.QueueItem(manager.CreateDownloadItem(new Uri("/files/none.png", UriKind.Relative), FileType.Image, FilePath.Placeholders));
                // Two seconds after the first 404 the handler has seen exactly one request, so any
                // retry waits longer than that.
                await Task.Delay(2000);
                Assert.Equal(1, handler.Requests);
            }
        }

        private class NotFoundHandler : HttpMessageHandler
        {
            /// <summary>
            /// Counted with Interlocked, as SendAsync may run on a thread other than the test's.
            /// </summary>
            public int Requests;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                Interlocked.Increment(ref Requests);
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound));
            }
        }

        [Fact]
        public async Task PlaceholdersStayPendingUntilTheirOwnFileCompletes()
        {
            // Over fresh folders, so no placeholder of the fixture's agent is in the way.
            var repository = new PlaceholderRepository(NullLogger<PlaceholderRepository>.Instance, NewDirectories());
            PlaceholderViewModel Placeholder(string name) => new PlaceholderViewModel { File = new FileBaseGeneric { FileName = name } };

            // A pending placeholder is not active yet; completing it under another file name,
            // b.jpg, returns false.
            Assert.True(await repository.TrySetPendingPlaceholderForDuration(15, Placeholder("a.jpg")));
            Assert.True((await repository.TryGetActivePlaceholder(15)).IsNone);
            Assert.False(await repository.SetPlaceholderAsCompleted(15, "b.jpg"));
            Assert.True(await repository.SetPlaceholderAsCompleted(15, "a.jpg"));
            Assert.Equal("a.jpg", (await repository.TryGetActivePlaceholder(15)).Value.File.FileNameWithoutPath);

            // Setting the file already active for 15 again returns false; a different file, or
            // another duration, is accepted.
            Assert.False(await repository.TrySetPendingPlaceholderForDuration(15, Placeholder("a.jpg")));
            Assert.True(await repository.TrySetPendingPlaceholderForDuration(15, Placeholder("b.jpg")));
            Assert.True(await repository.TrySetPendingPlaceholderForDuration(30, Placeholder("c.jpg")));
            // Sorted first, so the check does not rest on the order GetAllDurations returns.
            Assert.Equal(new short[] { 15, 30 }, (await repository.GetAllDurations()).OrderBy(x => x));

            await repository.RemovePlaceholder(15);
            Assert.True((await repository.TryGetActivePlaceholder(15)).IsNone);
        }

        [Fact]
        public async Task JsonRepositoriesFallBackToTheirDefaultAndKeepWhatTheySave()
        {
            var directories = NewDirectories();
            var repository = new PrintLogsRepository(NullLogger<PrintLogsRepository>.Instance, directories);
            Assert.Empty(await repository.GetPrintLogs());

            // Unreadable JSON in printLogs.json falls back to the empty default as a missing file
            // does, without throwing.
            File.WriteAllText(Path.Combine(directories.Data, "printLogs.json"), "{ broken");
            repository = new PrintLogsRepository(NullLogger<PrintLogsRepository>.Instance, directories);
            Assert.Empty(await repository.GetPrintLogs());
            await repository.SavePrintLogAsync(new PrintLog { Duration = AdvertisementDuration.ThirtySeconds, Version = "2.0" });

            // A new repository over the same folder reads the saved log back, keyed by its
            // AdvertisementDuration, so saving wrote it to disk.
            repository = new PrintLogsRepository(NullLogger<PrintLogsRepository>.Instance, directories);
            Assert.Equal("2.0", (await repository.GetPrintLogs())[AdvertisementDuration.ThirtySeconds].Version);
        }

        [Fact]
        public void SettingsSurviveARestart()
        {
            var directories = NewDirectories();
            var settings = new ApplicationSettings(directories, new MessageDispatcher());
            Assert.False(settings.HasValidDisplay);
            settings.SetTokenApp("token-1");
            settings.SetDisplay(new AgentDisplayModel { Name = "Lobby", Company = "ACME", Language = "pt-BR" });

            // A second instance over the same folder stands for a restart: the token and display
            // come back from disk.
            settings = new ApplicationSettings(directories, new MessageDispatcher());
            Assert.Equal("token-1", settings.TokenApp);
            Assert.True(settings.HasValidDisplay);
            Assert.Equal("Lobby", settings.CurrentDisplay.Name);
            // GetDisplayName gives the company, "ACME", rather than the name "Lobby", for this
            // display.
            Assert.Equal("ACME", settings.CurrentDisplay.GetDisplayName());
        }

        [Fact]
        public void ExceptionPropertiesAreKeptUnderTheirTypeName()
        {
            var file = new FileInfo(Path.Combine(fixture.Root, "x.mp4"));
            var corrupted = new DownloadCorrupedException(file);
            Assert.Equal(file.FullName, corrupted.Path);
            // Each property is also copied into Data under TypeName_Property, so it travels
            // wherever Exception.Data does.
            Assert.Equal(file.FullName, corrupted.Data["DownloadCorrupedException_Path"]);

            var api = new RalneLinApiException("GET", "/next", 404, null);
            // StatusCode is kept as a string: 404 becomes "404", in the property and in Data.
            Assert.Equal(("GET", "/next", "404"), (api.Method, api.Url, api.StatusCode));
            Assert.Equal("404", api.Data["RalneLinApiException_StatusCode"]);
        }

        /// <summary>
        /// A fresh temporary root per call; the root itself is the data folder, with logs and temp
        /// named below it.
        /// </summary>
        private ApplicationDirectories NewDirectories()
        {
            var root = Directory.CreateTempSubdirectory("ralnelin-repo-").FullName;
            return new ApplicationDirectories(root, Path.Combine(root, "logs"), Path.Combine(root, "temp"));
        }
    }
}
