/*
 * Bridges the browser side to the agent's background HTTP service and its display settings. It
 * stores a display sent as JSON and restarts the service if it is running, starts and stops that
 * service through IServiceManager, and serializes the current display back to camelCase JSON.
 */
using RalneLin.Agent.Core.Model;
using RalneLin.Models.Displays;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Infrastructure
{
    public class AgentManagmentService : IBrowserBridge
    {
        private readonly IServiceManager manager;
        private readonly ApplicationSettings settings;

        public AgentManagmentService(IServiceManager manager, ApplicationSettings settings)
        {
            this.manager = manager;
            this.settings = settings;
        }

        public void SetToken(string displayJson, string authorizationToken)
        {
            var display = JsonConvert.DeserializeObject<AgentDisplayModel>(displayJson);
            settings.SetDisplay(display);

            // The restart runs on the thread pool and is not awaited, so SetToken returns before
            // the service stops; a service that was not running stays stopped.
            if (IsBackgroundServiceStarted())
            {
                // restart the service
                Task.Run(async () =>
                {
                    StopRalneLinService();
                    await Task.Delay(TimeSpan.FromSeconds(5));
                    this.StartRalneLinService();
                });
            }
        }

        public void StartRalneLinService()
        {
            manager.StartHttpService();
        }

        public bool IsBackgroundServiceStarted()
        {
            return manager.IsHttpServiceRunning;
        }

        public void StopRalneLinService()
        {
            manager.StopHttpService();
        }

        public string GetDisplayJson()
        {
            // Returns an empty string, not JSON, when no valid display is set, so callers must
            // check for it.
            if (!settings.HasValidDisplay)
                return String.Empty;
            DisplayInfo displayInfo = settings.CurrentDisplay;
            var obj = new AgentDisplayModel()
            {
                Company = displayInfo.Company,
                DisplayName = displayInfo.DisplayName,
                DisplayNameRaw = displayInfo.DisplayNameRaw,
                TokenApp = settings.TokenApp ?? Guid.Empty.ToString()
            };
            obj.Watermark = displayInfo.Watermark;
            obj.RequestLogs = displayInfo.RequestLogs;
            obj.GenerateLogs = displayInfo.GenerateLogs;
            // Names come out in camelCase, output is indented, and reference loops are skipped
            // instead of throwing.
            JsonSerializerSettings serializerSettings = new JsonSerializerSettings();
            serializerSettings.ContractResolver = new CamelCasePropertyNamesContractResolver();
            serializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            return JsonConvert.SerializeObject(obj, Formatting.Indented, serializerSettings);
        }
    }
}
