using System;
using System.IO;
using RalneLin.Agent.Core.Infrastructure.Messaging;
using RalneLin.Agent.Core.Infrastructure.Messaging.Actions;
using RalneLin.Agent.Core.Model;
using RalneLin.Models.Ads;
using RalneLin.Models.Displays;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Serilog;
using Serilog.Extensions.Logging;

namespace RalneLin.Agent.Core.Infrastructure
{
    /// <summary>
    /// The agent's endpoints, its token and the paired display. The token and the display are kept
    /// in settings.json in the Data folder, so a paired display stays paired after a restart.
    /// </summary>
    public class ApplicationSettings
    {
        private readonly string _settingsPath;
        private readonly IMessageDispatcher _dispatcher;
        private readonly object _sync = new object();
        private Stored _stored;
        private Serilog.Core.Logger _fileLogger;
        private volatile bool _generateLogs;

        public ApplicationSettings(ApplicationDirectories directories, IMessageDispatcher dispatcher)
        {
            _dispatcher = dispatcher;
            _settingsPath = Path.Combine(directories.Data, "settings.json");
            GenericThirdPartyFile = Path.Combine(directories.Data, "GenericThirdParty");
            _stored = File.Exists(_settingsPath)
                ? JsonConvert.DeserializeObject<Stored>(File.ReadAllText(_settingsPath)) ?? new Stored()
                : new Stored();
        }

        public string ApiEndpoint { get; } =
            Environment.GetEnvironmentVariable("RALNELIN_API_ENDPOINT") ?? "https://api.ralnelin.com";

        public string ClientEndpoint { get; } =
            Environment.GetEnvironmentVariable("RALNELIN_CLIENT_ENDPOINT") ?? "https://www.ralnelin.com";

        /// <summary>
        /// A file that a CMS installs beside the agent when it pairs the display itself.
        /// </summary>
        public string GenericThirdPartyFile { get; }

        public string TokenApp => _stored.TokenApp;

        public DisplayInfo CurrentDisplay => _stored.CurrentDisplay;

        public bool HasValidDisplay => !string.IsNullOrWhiteSpace(TokenApp);

        public bool Watermark => CurrentDisplay?.Watermark ?? true;

        public void SetTokenApp(string token)
        {
            lock (_sync)
            {
                _stored.TokenApp = token;
                Save();
            }
        }

        /// <summary>
        /// Stores the display, and its token when it brings one, and tells the listeners.
        /// </summary>
        public void SetDisplay(AgentDisplayModel display)
        {
            var info = new DisplayInfo(display);
            lock (_sync)
            {
                _stored.CurrentDisplay = info;
                if (!string.IsNullOrWhiteSpace(display.TokenApp))
                {
                    _stored.TokenApp = display.TokenApp;
                }
                Save();
            }
            _dispatcher.Dispatch(new DisplayInfoChanged(info));
        }

        /// <summary>
        /// Takes the company and language that a reservation brings.
        /// </summary>
        public void UpdateDisplay(AdvertisementAgentViewModel ad)
        {
            var info = CurrentDisplay;
            if (info == null || (info.Company == ad.Company && info.Language == ad.Language))
            {
                return;
            }
            lock (_sync)
            {
                info.Company = ad.Company;
                info.Language = ad.Language;
                Save();
            }
            _dispatcher.Dispatch(new DisplayInfoChanged(info));
        }

        public bool IsGenericThirdPartyFileExists() => File.Exists(GenericThirdPartyFile);

        /// <summary>
        /// Adds the file log (one file a day in logsDir, named after the process) to the
        /// container's logging once, and turns its writing on or off.
        /// </summary>
        public void ConfigureLog(string logsDir, string processName, IServiceProvider services, bool generateLogs)
        {
            _generateLogs = generateLogs;
            lock (_sync)
            {
                if (_fileLogger != null)
                {
                    return;
                }
                _fileLogger = new LoggerConfiguration()
                    .MinimumLevel.Information()
                    .Filter.ByIncludingOnly(_ => _generateLogs)
                    .WriteTo.File(Path.Combine(logsDir, (processName ?? "agent") + "-.log"), rollingInterval: RollingInterval.Day)
                    .CreateLogger();
                services.GetRequiredService<ILoggerFactory>().AddProvider(new SerilogLoggerProvider(_fileLogger, true));
            }
        }

        private void Save()
        {
            File.WriteAllText(_settingsPath, JsonConvert.SerializeObject(_stored));
        }

        private class Stored
        {
            public string TokenApp { get; set; }
            public DisplayInfo CurrentDisplay { get; set; }
        }
    }
}
