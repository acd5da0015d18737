using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Repository;
using RalneLin.Agent.Core.Services;
using Xunit;

namespace RalneLin.Tests.Agent
{
    /// <summary>
    /// One agent per test run, joined by IoC as the app joins it, over a temporary Data folder.
    /// The platform's parts (service manager, log sender, device info, telemetry) are the small
    /// test versions below.
    /// </summary>
    public class AgentFixture : IDisposable
    {
        public AgentFixture()
        {
            Server = ApiServer.Start();
            Root = Directory.CreateTempSubdirectory("ralnelin-agent-").FullName;
            Directories = new ApplicationDirectories(Path.Combine(Root, "data"), Path.Combine(Root, "logs"), Path.Combine(Root, "temp"));
            Directory.CreateDirectory(Directories.Data);
            Directory.CreateDirectory(Directories.Logs);
            // Both endpoints are set before IoC.Init, so the stub's URL is in place when the
            // container is built; DownloadItemsResolveTheirUrlNameAndFolder expects relative file
            // URLs to resolve against Server.Url.
            Environment.SetEnvironmentVariable("RALNELIN_API_ENDPOINT", Server.Url);
            Environment.SetEnvironmentVariable("RALNELIN_CLIENT_ENDPOINT", Server.Url);
            IoC.Init<TestDeviceInfoProvider>(Directories, typeof(TestServiceManager), typeof(TestLogSender),
                new[] { typeof(TestDeviceInfoProvider) }, new TestTelemetry(), "Main");
            IoC.EnsureInitialized();
        }

        /// <summary>
        /// The stand-in of the network's server that the agent's settings point at.
        /// </summary>
        public ApiServer Server { get; }

        /// <summary>
        /// What the display's player asks: the agent's server on 127.0.0.1:9090.
        /// </summary>
        public static HttpClient Agent { get; } = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:9090") };

        public void Dispose() => Server.Dispose();

        public string Root { get; }

        public ApplicationDirectories Directories { get; }

        /// <summary>
        /// GetRequiredService throws InvalidOperationException when T is not registered, so a
        /// missing registration fails a test at once instead of yielding null.
        /// </summary>
        public T Get<T>() => IoC.Services.GetRequiredService<T>();

        public ApplicationSettings Settings => Get<ApplicationSettings>();

        /// <summary>
        /// Wraps the synchronous condition in a completed task to fit App.AppProcess.Until; the
        /// limit defaults to 10 seconds.
        /// </summary>
        public static Task WaitFor(Func<bool> condition, int seconds = 10)
            => App.AppProcess.Until(() => Task.FromResult(condition()), seconds);
    }

    /// <summary>
    /// xUnit builds one AgentFixture for every class marked [Collection("Agent")], passes it to
    /// their constructors and disposes it after the last; classes of one collection do not run in
    /// parallel.
    /// </summary>
    [CollectionDefinition("Agent")]
    public class AgentCollection : ICollectionFixture<AgentFixture>
    {
    }

    /// <summary>
    /// Runs the HTTP service as the container's HttpServer inside the test process, resolved anew
    /// on each call.
    /// </summary>
    public class TestServiceManager : IServiceManager
    {
        public bool IsHttpServiceRunning => IoC.Services.GetRequiredService<HttpServer>().IsRunning;

        public void StartHttpService() => IoC.Services.GetRequiredService<HttpServer>().StartServer();

        public void StopHttpService() => IoC.Services.GetRequiredService<HttpServer>().StopServer();
    }

    public class TestLogSender : LogSenderService
    {
        public TestLogSender(ApplicationDirectories appDirs, ILogger<LogSenderService> logger, IRalneLinApiOld api)
            : base(appDirs, logger, api)
        {
        }

        public FileInfo Sent { get; private set; }

        /// <summary>
        /// Records the file instead of uploading it; Sent stays null until logs are first sent,
        /// then holds only the latest file.
        /// </summary>
        protected override Task SendLogs(FileInfo file)
        {
            Sent = file;
            return Task.CompletedTask;
        }
    }

    public class TestDeviceInfoProvider : IDeviceInfoProvider
    {
        /// <summary>
        /// Answers {"test": "TestDeviceInfoProvider"}, so a DeviceInfo read back from the server
        /// shows which provider made it.
        /// </summary>
        public Task<JObject> GetInfo() => Task.FromResult(new JObject { ["test"] = GetType().Name });
    }

    public class TestTelemetry : ITelemetryClient
    {
        /// <summary>
        /// Discards every event and exception.
        /// </summary>
        public void TrackEvent(string eventName)
        {
        }

        public void TrackException(Exception exception)
        {
        }
    }
}
