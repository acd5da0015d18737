using System;
using System.Collections.Concurrent;
using System.Threading;
using Android.Util;
using RalneLin.Agent.Core.Infrastructure;

namespace RalneLin.AndroidAgent.Infrastructure;

/// <summary>
/// Queues events and exceptions and writes them to the Android log on its own thread, so a
/// caller (the UI thread, the HTTP server) never waits on the log.
/// </summary>
public class AndroidAsyncTelemetryClient : ITelemetryClient
{
    readonly BlockingCollection<(string Kind, string Text)> queue = new();
    readonly string tag;

    public AndroidAsyncTelemetryClient(MainApplication application)
    {
        tag = application.PackageName + "-telemetry";
        new Thread(Write) { IsBackground = true, Name = "telemetry" }.Start();
    }

    public void TrackEvent(string eventName)
    {
        queue.Add(("event", eventName));
    }

    public void TrackException(Exception exception)
    {
        queue.Add(("exception", exception.ToString()));
    }

    void Write()
    {
        foreach (var (kind, text) in queue.GetConsumingEnumerable())
        {
            if (kind == "exception")
            {
                Log.Error(tag, text);
            }
            else
            {
                Log.Debug(tag, text);
            }
        }
    }
}
