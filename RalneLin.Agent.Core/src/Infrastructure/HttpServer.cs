/*
 * Hosts the OWIN app set up by Startup on loopback port 9090 and watches that it keeps answering.
 * Each start arms a one-shot one-minute timer. When it fires, the server's /ping endpoint is
 * called with a 30-second timeout, and after a failed ping, unless the server was meant to be
 * stopped, a telemetry event is tracked and OnServerNotResponding is invoked, which restarts the
 * server by default. The current cancellation source marks whether the server is meant to run, and
 * every start and stop dispatches an HttpServerStatusChanged message.
 */
using RalneLin.Agent.Core.Web;
using FSA;
using Microsoft.Extensions.Logging;
using Microsoft.Owin.Builder;
using Nowin;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using RalneLin.Agent.Core.Infrastructure.Messaging;
using RalneLin.Agent.Core.Infrastructure.Messaging.Actions;
using RalneLin.Agent.Core.Helpers;
using System.Net.NetworkInformation;
using Microsoft.Extensions.DependencyInjection;

namespace RalneLin.Agent.Core.Infrastructure
{
    public class HttpServer : IDisposable
    {
        private readonly ITelemetryClient _telemetryClient;
        private readonly ApplicationDirectories _applicationDirectories;
        private readonly IFileSystem _fs;
        /// <summary>
        /// One-shot timer: with AutoReset off, each check runs once and re-arms the timer itself,
        /// so two checks never overlap.
        /// </summary>
        private readonly System.Timers.Timer _checkerTimer;
        private readonly IMessageDispatcher _messageDispatcher;
        
        /// <summary>
        /// StopServer cancels this source and StartServer replaces a cancelled one; pings link to
        /// its token, so a stop aborts them.
        /// </summary>
        private CancellationTokenSource _cts;
        private Startup _startup;
        private IDisposable _server;
        private readonly ILogger<HttpServer> _logger;

        [Android.Runtime.Preserve]
        public HttpServer(IFileSystem fs,
                          ApplicationDirectories applicationDirectories,
                          ILogger<HttpServer> logger,
                          ITelemetryClient telemetryClient,
                          IMessageDispatcher messageDispatcher)
        {
            _logger = logger;
            _fs = fs;
            _applicationDirectories = applicationDirectories;
            _telemetryClient = telemetryClient;
            _messageDispatcher = messageDispatcher;
            _checkerTimer = new System.Timers.Timer
            {
                AutoReset = false,
                Enabled = false,
                Interval = TimeSpan.FromMinutes(1).TotalMilliseconds
            };
            _checkerTimer.Elapsed += CheckIfServerIsRunning;
            StartServer();
            // Assigning this after StartServer still works, because the first check fires only
            // after the timer's one-minute interval.
            OnServerNotResponding = RestartServer;
        }

        private void InvokeOnServerNotResponding()
        {
            // A failed ping after StopServer does not count as a crash.
            if (_cts.IsCancellationRequested)
            {
                return;
            }

            _telemetryClient.TrackEvent("HttpServerCrashed");
            // By default this is RestartServer; a caller may replace it, and when it is null only
            // the telemetry event is sent.
            OnServerNotResponding?.Invoke();
        }

        public Action OnServerNotResponding { get; set; }

        /// <summary>
        /// Only tells whether a server object exists, not whether it answers; IsServerRunning
        /// checks that.
        /// </summary>
        public bool IsRunning => _server != null;

        public async Task<bool> IsServerRunning()
        {
            using (_logger.BeginScope("Checking if the server is still responding"))
            {
                var sw = new Stopwatch();
                try
                {
                    // The 30-second timeout and the server's own source are linked, so either one
                    // cancels the request; the resulting exception, like a refused connection,
                    // returns false below.
                    return await TaskHelpers.WithTimeout(TimeSpan.FromSeconds(30), async timeoutToken =>
                    {
                        var client = IoC.Services.GetRequiredService<HttpClient>();
                        sw.Start();
                        _logger.LogInformation("Pinging the HTTP local server on URL {URI}", "http://127.0.0.1:9090/ping");
                        using (var cts = CancellationTokenSource.CreateLinkedTokenSource(_cts.Token, timeoutToken))
                        using (var response = await client.GetAsync("http://127.0.0.1:9090/ping", cts.Token))
                        {
                            if (response.IsSuccessStatusCode)
                            {
                                _logger.LogInformation("The HTTP server is running. It responded in {Duration}", sw.Elapsed);
                            }
                            else
                            {
                                _logger.LogWarning(8, "The http server responded an status {StatusCode} ({Status}) in {Duration}", (int)response.StatusCode, response.StatusCode, sw.Elapsed);
                            }
                            return response.IsSuccessStatusCode;
                        }
                    });
                }
                catch (Exception ex)
                {
                    _logger.LogWarning(8, ex, "The http server is not responding. It responded in {Duration}", sw.Elapsed);
                    return false;
                }
                finally
                {
                    sw.Stop();
                    sw = null;
                    // Logged after every check, whether the ping succeeded or not.
                    _logger.LogInformation("System Info - Environment.WorkingSet: {WorkingSet} - GC.GetTotalMemory: {GcTotalMemory}",
                                           Environment.WorkingSet, GC.GetTotalMemory(false));
                }
            }
        }

        private void CheckIfServerIsRunning(object sender, ElapsedEventArgs e)
        {
            // StartNew with an async lambda returns once the lambda first awaits; errors are
            // handled inside, because nothing observes the returned task.
            Task.Factory.StartNew(async () =>
            {
                // A stop or restart from elsewhere while this ping is in flight cancels this
                // check's source, so its failed ping triggers no second restart.
                var cts = _cts;
                try
                {
                    if (!(await IsServerRunning()) && !cts.IsCancellationRequested)
                    {
                        InvokeOnServerNotResponding();
                    }
                }
                catch (Exception ex)
                {
                    // A restart whose start throws, e.g. while the port is still in use, is tried
                    // again at the next check.
                    _logger.LogError(8, ex, "Restarting the server failed");
                }

                // After a restart, _cts has already been replaced by StartServer, so this reads
                // the new source and re-arms the timer. After Dispose there is no source.
                if (_cts?.IsCancellationRequested == false)
                {
                    _checkerTimer.Start();
                }

            });
        }

        /// <summary>
        /// The order matters: StartServer returns early while _server is set, and StopServer clears
        /// it and cancels _cts so that StartServer creates a fresh source.
        /// </summary>
        public void RestartServer()
        {
            _logger.LogInformation("Restarting server");
            StopServer();
            StartServer();
        }

        public void StartServer()
        {
            if (_server != null)
            {
                _logger.LogInformation("The server is already running");
                return;
            }
            // An uncancelled source is kept, so the first start creates one and every start after
            // StopServer replaces the cancelled one.
            if (_cts == null || _cts.IsCancellationRequested)
            {
                _cts?.Dispose();
                _cts = new CancellationTokenSource();
            }
            _logger.LogInformation("Starting server");

            var appFunc = BuildApp(_fs);
            var builder = ServerBuilder.New()
                                       .SetPort(9090)
                                       .SetAddress(IPAddress.Loopback)
                                       .SetOwinApp(appFunc);


            // If Start throws, _server stays null, and neither the timer nor the status message is
            // reached.
            _server = builder.Start();
            _checkerTimer.Start();
            _messageDispatcher.Dispatch(new HttpServerStatusChanged(true));
        }

        public void StopServer()
        {
            _logger.LogInformation("Stopping server");
            // Cancelling first aborts any ping in flight and makes a failed one be ignored before
            // the server goes away.
            _cts?.Cancel();
            _checkerTimer.Stop();
            _server?.Dispose();
            _startup = null;
            _server = null;
            // Sent even when no server was running.
            _messageDispatcher.Dispatch(new HttpServerStatusChanged(false));
        }

        private Func<IDictionary<string, object>, Task> BuildApp(IFileSystem fs)
        {
            // Each build creates a new Startup, so a restart runs the app configuration again.
            var appBuilder = new AppBuilder();
            Startup(fs, appBuilder);
            return appBuilder.Build();
        }

        private void Startup(IFileSystem fs, AppBuilder appBuilder)
        {
            _startup = new Startup();
            _startup.Configuration(appBuilder, _applicationDirectories);
        }

        ~HttpServer()
        {
            Dispose();
        }

        public void Dispose()
        {
            _logger.LogInformation("Dispose");
            StopServer();
            _checkerTimer.Dispose();
            _cts?.Dispose();
            // Disposed and dropped, so a second Dispose or a StopServer after it has none to cancel.
            _cts = null;
            GC.SuppressFinalize(this);
        }
    }
}
