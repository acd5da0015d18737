/*
 * Holds display agent settings whose defaults come from the constructor: watermark and log
 * generation on, request logging and preloading off, and the default placeholder theme.
 */
using RalneLin.Models.Ads;

namespace RalneLin.Models.Displays
{
    public class AgentDisplayConfiguration
    {
        public AgentDisplayConfiguration()
        {
            this.Watermark = true;
            this.Theme = PlaceholderThemes.Default;
            this.GenerateLogs = true;
            this.RequestLogs = false;
            this.EnablePreload = false;
        }

        public bool Watermark { get; set; }

        public PlaceholderThemes Theme { get; set; }

        public bool GenerateLogs { get; set; }

        public bool RequestLogs { get; set; }

        public bool EnablePreload { get; set; }
    }
}
