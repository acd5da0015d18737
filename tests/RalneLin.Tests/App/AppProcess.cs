using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace RalneLin.Tests.App
{
    /// <summary>
    /// The app as the launcher (stubs/AndroidHost) runs it, a child process on a device whose data
    /// is in the given folder, pointed at a server: commands go to its input, its output and
    /// logcat lines are kept. Ready once the app's process has started; Next then reads from the
    /// first line.
    /// </summary>
    public sealed class AppProcess : IDisposable
    {
        private readonly Process process;
        private readonly List<string> lines = new List<string>();
        private readonly List<string> logcat = new List<string>();
        private int cursor;

        public AppProcess(string data, string serverUrl)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
            };
            foreach (var argument in new[] { ApiServer.StubAssembly("AndroidHost"), "--data", data })
            {
                start.ArgumentList.Add(argument);
            }
            start.Environment["RALNELIN_API_ENDPOINT"] = serverUrl;
            start.Environment["RALNELIN_CLIENT_ENDPOINT"] = serverUrl;
            process = Process.Start(start);
            process.OutputDataReceived += (_, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            process.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (logcat) logcat.Add(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            Next("Process: ", 60).GetAwaiter().GetResult();
            cursor = 0;
        }

        public static string FilesDir(string data) => Path.Combine(data, "data", "data", "com.ralnelin.agent2", "files");

        public static string LogsDir(string data) => Path.Combine(data, "storage", "emulated", "0", "Android", "data", "com.ralnelin.agent2", "files", "logs");

        public List<string> Lines { get { lock (lines) return lines.ToList(); } }

        public List<string> Logcat { get { lock (logcat) return logcat.ToList(); } }

        public bool HasExited => process.HasExited;

        public void Send(string command) => process.StandardInput.WriteLine(command);

        /// <summary>
        /// The next output line, after the one found last, that starts so.
        /// </summary>
        public async Task<string> Next(string start, int seconds = 10)
        {
            string found = null;
            await Until(() =>
            {
                var all = Lines;
                var at = all.FindIndex(cursor, l => l.StartsWith(start));
                if (at >= 0)
                {
                    cursor = at + 1;
                    found = all[at];
                }
                return Task.FromResult(found != null);
            }, seconds, () => $"no line '{start}' in:\n{string.Join("\n", Lines)}");
            return found;
        }

        /// <summary>
        /// The screen's views by id: class, state and text as the launcher prints them.
        /// </summary>
        public async Task<Dictionary<string, string>> Screen()
        {
            Send("screen");
            var count = int.Parse((await Next("Screen: ")).Split(' ')[1]);
            var at = cursor;
            await Until(() => Task.FromResult(Lines.Count >= at + count));
            cursor = at + count;
            return Lines.Skip(at).Take(count).Select(l => l.Trim().Split(' ', 2)).ToDictionary(v => v[0], v => v[1]);
        }

        /// <summary>
        /// The screen, once it shows the view with this id and its description matches the pattern.
        /// </summary>
        public async Task<Dictionary<string, string>> ScreenWith(string id, string pattern, int seconds = 10)
        {
            Dictionary<string, string> screen = null;
            await Until(async () => (screen = await Screen()).TryGetValue(id, out var view) && Regex.IsMatch(view, pattern), seconds,
                () => $"no {id} matching '{pattern}' in:\n{string.Join("\n", screen.Select(v => v.Key + " " + v.Value))}");
            return screen;
        }

        public void WaitForExit(int seconds = 10) => Assert.True(process.WaitForExit(seconds * 1000));

        /// <summary>
        /// Whether the agent's HTTP server on 127.0.0.1:9090 answers /ping.
        /// </summary>
        public static async Task<bool> Pings()
        {
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(2) };
            try
            {
                return await client.GetStringAsync("http://127.0.0.1:9090/ping") == "OK";
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static async Task Until(Func<Task<bool>> condition, int seconds = 10, Func<string> failure = null)
        {
            var watch = Stopwatch.StartNew();
            while (!await condition())
            {
                if (watch.Elapsed.TotalSeconds >= seconds)
                {
                    Assert.Fail(failure?.Invoke() ?? "timed out");
                }
                await Task.Delay(200);
            }
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill(true);
            }
            process.WaitForExit();
        }
    }
}
