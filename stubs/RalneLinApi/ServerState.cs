// Stands in for the ad network's server (which can't be had): the state it keeps in memory, from
// which every answer is computed. Pins, paired displays by token, reserved prints, pings, OEM
// links and uploaded log zips; ads and placeholders come from the content folder.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Newtonsoft.Json.Linq;
using RalneLin.Models.Ads;
using RalneLin.Models.Displays;
using RalneLin.Models.Placeholders;

namespace RalneLinApi
{
    public class ServerState
    {
        private readonly object sync = new object();
        private readonly Dictionary<string, Pin> pins = new Dictionary<string, Pin>();
        private readonly List<Display> displays = new List<Display>();
        /// <summary>
        /// Ad ids by content file, given on first sight so they stay stable while files come and go.
        /// </summary>
        private readonly Dictionary<string, int> adIds = new Dictionary<string, int>();
        private readonly ContentFolder content;
        private readonly TimeSpan pinLifetime;

        public ServerState(ContentFolder content, TimeSpan pinLifetime)
        {
            this.content = content;
            this.pinLifetime = pinLifetime;
        }

        /// <summary>
        /// A new six-digit pin, unlike any pin still alive.
        /// </summary>
        public string NewPin()
        {
            lock (sync)
            {
                foreach (var expired in pins.Values.Where(IsExpired).ToList())
                {
                    pins.Remove(expired.Code);
                }

                string code;
                do
                {
                    code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
                } while (pins.ContainsKey(code));

                pins[code] = new Pin { Code = code, Created = DateTime.UtcNow };
                return code;
            }
        }

        /// <summary>
        /// Confirms a live pin on the site: creates its display. Null when the pin is unknown,
        /// expired or already confirmed.
        /// </summary>
        public Display ConfirmPin(string code, string name, string company, string language)
        {
            lock (sync)
            {
                if (code == null || !pins.TryGetValue(code.Trim(), out var pin) || IsExpired(pin) || pin.Display != null)
                {
                    return null;
                }

                var id = displays.Count + 1;
                var display = new Display
                {
                    Model = new AgentDisplayModel
                    {
                        DisplayId = id,
                        TokenApp = Guid.NewGuid().ToString("N"),
                        Name = name,
                        // The network's key of the display, which its page on the site is named by.
                        DisplayName = id.ToString(),
                        DisplayNameRaw = name,
                        Company = company,
                        Language = language,
                    }
                };
                displays.Add(display);
                pin.Display = display;
                return display;
            }
        }

        /// <summary>
        /// The display's token once the pin was confirmed (the pin is then used up), "" while it is
        /// not, null when the pin is unknown or expired.
        /// </summary>
        public string Pair(string code, DisplayPlatformType? platform)
        {
            lock (sync)
            {
                if (!pins.TryGetValue(code, out var pin) || IsExpired(pin))
                {
                    return null;
                }

                if (pin.Display == null)
                {
                    return string.Empty;
                }

                pins.Remove(code);
                pin.Display.Platform = platform;
                return pin.Display.Model.TokenApp;
            }
        }

        public Display FindByToken(string token)
        {
            lock (sync)
            {
                return displays.FirstOrDefault(d => token != null && d.Model.TokenApp == token);
            }
        }

        public Display FindById(int id)
        {
            lock (sync)
            {
                return displays.FirstOrDefault(d => d.Model.DisplayId == id);
            }
        }

        /// <summary>
        /// Keeps the ping (when there is one) and answers the display with its placeholders.
        /// </summary>
        public AgentDisplayModel Ping(Display display, PingModel ping, Uri server)
        {
            lock (sync)
            {
                if (ping != null)
                {
                    display.Pings.Add(new PingRecord(DateTime.UtcNow, ping.DeviceInfo, ping.PrintLogs));
                }

                display.Model.Placeholders = content.GetFiles("placeholders")
                    .GroupBy(f => f.Duration)
                    .ToDictionary(g => g.Key, g => ToPlaceholder(g.First(), server));
                return display.Model;
            }
        }

        /// <summary>
        /// Counts lastPrintId as played, then reserves the display's next ad of the duration in
        /// turn under a new print id; PrintId is null when the duration has no ad.
        /// </summary>
        public AdvertisementAgentViewModel Next(Display display, short duration, Guid? lastPrintId, Uri server)
        {
            lock (sync)
            {
                var last = display.Prints.FirstOrDefault(p => p.Id == lastPrintId);
                if (last != null && last.PlayedAt == null)
                {
                    last.PlayedAt = DateTime.UtcNow;
                }

                var answer = new AdvertisementAgentViewModel
                {
                    Company = display.Model.Company,
                    Language = display.Model.Language,
                };

                var ads = content.GetFiles("ads").Where(f => f.Duration == duration).ToList();
                if (ads.Count == 0)
                {
                    return answer;
                }

                display.Turns.TryGetValue(duration, out var turn);
                display.Turns[duration] = turn + 1;
                var ad = ads[turn % ads.Count];
                var print = new PrintRecord(Guid.NewGuid(), GetAdId(ad), duration, ad.RelativePath, DateTime.UtcNow);
                display.Prints.Add(print);

                answer.PrintId = print.Id;
                answer.AdvertisementId = print.AdvertisementId;
                answer.FileUri = ad.GetUri(server);
                answer.Type = ad.Type;
                answer.Checksum = ad.GetChecksum();
                return answer;
            }
        }

        /// <summary>
        /// Every ad of the content folder, each with its one creative.
        /// </summary>
        public List<AdvertisementByDisplayViewModel> GetAdvertisements(Uri server)
        {
            lock (sync)
            {
                return content.GetFiles("ads").Select(f => new AdvertisementByDisplayViewModel
                {
                    AdvertisementId = GetAdId(f),
                    StartDate = System.IO.File.GetLastWriteTimeUtc(f.FullPath),
                    Duration = AdvertisementDurationHelpers.FromSeconds(f.Duration),
                    Enabled = true,
                    Creatives =
                    {
                        new AdvertismentCreativeViewModel
                        {
                            ExternalId = GetAdId(f).ToString(),
                            Url = f.GetUri(server).AbsoluteUri,
                            Type = f.Type
                        }
                    }
                }).ToList();
            }
        }

        public void LinkOem(Display display, string token)
        {
            lock (sync)
            {
                display.OemLinks.Add(token);
            }
        }

        /// <summary>
        /// Keeps the zip; the logs asked for have come, so RequestLogs goes back off.
        /// </summary>
        public void AddLogs(Display display, byte[] zip)
        {
            lock (sync)
            {
                display.Logs.Add(new LogUpload(DateTime.UtcNow, zip));
                display.Model.RequestLogs = false;
            }
        }

        /// <summary>
        /// Runs a change of the display's settings under the state's lock.
        /// </summary>
        public void Update(Display display, Action<AgentDisplayModel> change)
        {
            lock (sync)
            {
                change(display.Model);
            }
        }

        /// <summary>
        /// Everything the server holds of a display, for reading back.
        /// </summary>
        public object Describe(Display display)
        {
            lock (sync)
            {
                return new
                {
                    Display = display.Model,
                    display.Platform,
                    Pings = display.Pings.ToList(),
                    Prints = display.Prints.ToList(),
                    OemLinks = display.OemLinks.ToList(),
                    Logs = display.Logs.Select((l, i) => new { Index = i, l.ReceivedAt, Length = l.Zip.Length }).ToList()
                };
            }
        }

        private bool IsExpired(Pin pin) => DateTime.UtcNow - pin.Created > pinLifetime;

        private int GetAdId(ContentFile file)
        {
            if (!adIds.TryGetValue(file.RelativePath, out var id))
            {
                adIds[file.RelativePath] = id = adIds.Count + 1;
            }

            return id;
        }

        private static PlaceholderViewModel ToPlaceholder(ContentFile file, Uri server)
        {
            return new PlaceholderViewModel
            {
                File = new RalneLin.Models.Common.FileBaseGeneric
                {
                    FileName = file.RelativePath,
                    Path = System.IO.Path.GetDirectoryName(file.RelativePath).Replace('\\', '/'),
                    Type = file.Type,
                    Uri = file.GetUri(server)
                }
            };
        }

        private class Pin
        {
            public string Code;
            public DateTime Created;
            public Display Display;
        }
    }

    public class Display
    {
        public AgentDisplayModel Model;
        public DisplayPlatformType? Platform;
        public readonly List<PingRecord> Pings = new List<PingRecord>();
        public readonly List<PrintRecord> Prints = new List<PrintRecord>();
        public readonly List<string> OemLinks = new List<string>();
        public readonly List<LogUpload> Logs = new List<LogUpload>();
        /// <summary>
        /// The next turn per duration in seconds.
        /// </summary>
        public readonly Dictionary<short, int> Turns = new Dictionary<short, int>();
    }

    public record PingRecord(DateTime ReceivedAt, JObject DeviceInfo, IDictionary<AdvertisementDuration, PrintLog> PrintLogs);

    public record PrintRecord(Guid Id, int AdvertisementId, short Duration, string File, DateTime ReservedAt)
    {
        public DateTime? PlayedAt { get; set; }
    }

    public record LogUpload(DateTime ReceivedAt, byte[] Zip);
}
