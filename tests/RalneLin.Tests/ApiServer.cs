using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace RalneLin.Tests
{
    /// <summary>
    /// The stand-in of the network's server (stubs/RalneLinApi) as a child process on a free
    /// loopback port, with a temporary content folder.
    /// </summary>
    public sealed class ApiServer : IDisposable
    {
        private readonly Process process;

        private ApiServer(Process process, string url, string content)
        {
            this.process = process;
            Url = url;
            Content = content;
            Client = new HttpClient { BaseAddress = new Uri(url) };
        }

        public string Url { get; }

        public string Content { get; }

        public HttpClient Client { get; }

        private static string RepositoryRoot
        {
            get
            {
                var dir = AppContext.BaseDirectory;
                while (!File.Exists(Path.Combine(dir, "RalneLin.sln")))
                {
                    dir = Path.GetDirectoryName(dir.TrimEnd('/'));
                }
                return dir;
            }
        }

        /// <summary>
        /// The built assembly of a project under stubs/, in the configuration that these tests run in.
        /// </summary>
        public static string StubAssembly(string project)
            => Path.Combine(RepositoryRoot, "stubs", project, "bin", new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0", project + ".dll");

        public static ApiServer Start()
        {
            var content = Directory.CreateTempSubdirectory("ralnelin-content-").FullName;
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (var argument in new[] { StubAssembly("RalneLinApi"), "--urls", "http://127.0.0.1:0", "--content", content })
            {
                start.ArgumentList.Add(argument);
            }
            var process = Process.Start(start);
            var listening = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            process.OutputDataReceived += (_, e) =>
            {
                if (e.Data?.StartsWith("RalneLinApi listening on ") == true)
                {
                    listening.TrySetResult(e.Data.Substring("RalneLinApi listening on ".Length).Split(' ')[0]);
                }
            };
            process.BeginOutputReadLine();
            return new ApiServer(process, listening.Task.WaitAsync(TimeSpan.FromSeconds(60)).GetAwaiter().GetResult(), content);
        }

        /// <summary>
        /// Puts a file of the given kind ("ads" or "placeholders") and duration in the content folder.
        /// </summary>
        public string AddFile(string kind, short seconds, string name, byte[] bytes)
        {
            var folder = Directory.CreateDirectory(Path.Combine(Content, kind, seconds.ToString()));
            var path = Path.Combine(folder.FullName, name);
            File.WriteAllBytes(path, bytes);
            return path;
        }

        /// <summary>
        /// Confirms the pin on the server's own page, as the display's owner does; gives the display's id.
        /// </summary>
        public async Task<int> ConfirmPin(string pin, string name, string company = "")
        {
            var page = await Client.PostAsync("/display/new", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["pin"] = pin, ["name"] = name, ["company"] = company, ["language"] = "en"
            }));
            return int.Parse(Regex.Match(await page.Content.ReadAsStringAsync(), "id=\"displayId\">(\\d+)<").Groups[1].Value);
        }

        public async Task<string> NewPin()
            => (await (await Client.PostAsync("/api/v1/pins", null)).Content.ReadAsStringAsync()).Trim('"');

        /// <summary>
        /// A display paired as the agent pairs it: a new pin, confirmed on the site, exchanged for the token.
        /// </summary>
        public async Task<(int DisplayId, string Token)> PairDisplay(string name, string company)
        {
            var pin = await NewPin();
            var displayId = await ConfirmPin(pin, name, company);
            var pair = await Client.PostAsync($"/api/v1/pins/{pin}/pair", new StringContent("{}", System.Text.Encoding.UTF8, "application/json"));
            return (displayId, (await pair.Content.ReadAsStringAsync()).Trim('"'));
        }

        public async Task<JObject> Describe(int displayId)
            => JObject.Parse(await Client.GetStringAsync("/displays/" + displayId));

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill(true);
            }
            process.WaitForExit();
            Directory.Delete(Content, true);
        }
    }
}
