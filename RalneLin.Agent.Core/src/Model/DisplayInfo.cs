using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Models.Displays;

namespace RalneLin.Agent.Core.Model
{
    /// <summary>
    /// What the agent keeps of the display that it is paired with.
    /// </summary>
    public class DisplayInfo
    {
        public DisplayInfo()
        {
        }

        public DisplayInfo(AgentDisplayModel display)
        {
            Company = display.Company;
            DisplayName = display.DisplayName;
            DisplayNameRaw = display.DisplayNameRaw;
            Name = display.Name;
            Language = display.Language;
            Watermark = display.Watermark;
            RequestLogs = display.RequestLogs;
            GenerateLogs = display.GenerateLogs;
        }

        public string Company { get; set; }
        public string DisplayName { get; set; }
        public string DisplayNameRaw { get; set; }
        public string Name { get; set; }
        public string Language { get; set; }
        public bool Watermark { get; set; }
        public bool RequestLogs { get; set; }
        public bool GenerateLogs { get; set; }

        /// <summary>
        /// The owner shown for the display: the company, else the display's raw name.
        /// </summary>
        public string GetDisplayName() => string.IsNullOrEmpty(Company) ? DisplayNameRaw ?? DisplayName : Company;

        public bool IsSame(AgentDisplayModel display)
        {
            return Company == display.Company && DisplayName == display.DisplayName &&
                   DisplayNameRaw == display.DisplayNameRaw && Name == display.Name &&
                   Language == display.Language && Watermark == display.Watermark &&
                   RequestLogs == display.RequestLogs && GenerateLogs == display.GenerateLogs;
        }
    }

    public static class DisplayInfoExtensions
    {
        /// <summary>
        /// The display's page on the network's site; the site itself while no display is paired.
        /// </summary>
        public static string GetDisplaysUrl(this DisplayInfo display, ApplicationSettings settings)
        {
            return display?.DisplayName == null
                ? settings.ClientEndpoint
                : $"{settings.ClientEndpoint.TrimEnd('/')}/displays/{display.DisplayName}";
        }
    }
}
