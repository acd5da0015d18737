using Android.App;
using Android.Content;
using Android.OS;
using Microsoft.Extensions.DependencyInjection;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Tasks;

namespace RalneLin.AndroidAgent.Components;

/// <summary>
/// The foreground service that owns the agent's HttpServer and TaskManager. Both are singletons of
/// IoC: the HttpServer listens from its creation, so a later start only starts it again when a
/// stop has stopped it; the TaskManager's timer runs from its creation on.
/// </summary>
[Service(Process = Constants.HttpServiceProcess)]
public class HttpService : Service
{
    const int NotificationId = 1;
    const string ChannelId = "ralnelin_agent";

    public override IBinder? OnBind(Intent intent)
    {
        return null;
    }

    public override StartCommandResult OnStartCommand(Intent? intent, StartCommandFlags flags, int startId)
    {
        // A service started with StartForegroundService must go foreground soon, or Android ends it.
        StartForeground(NotificationId, BuildNotification());

        var httpServer = IoC.Services.GetRequiredService<HttpServer>();
        if (!httpServer.IsRunning)
        {
            httpServer.StartServer();
        }
        IoC.Services.GetRequiredService<TaskManager>();

        // Android starts a killed sticky service again.
        return StartCommandResult.Sticky;
    }

    public override void OnDestroy()
    {
        IoC.Services.GetRequiredService<HttpServer>().StopServer();
        base.OnDestroy();
    }

    Notification BuildNotification()
    {
        var manager = (NotificationManager)GetSystemService(NotificationService);
        manager.CreateNotificationChannel(new NotificationChannel(ChannelId, "ralneLin Agent", NotificationImportance.Low));

        return new Notification.Builder(this, ChannelId)
            .SetContentTitle("ralneLin Agent")
            .SetContentText("The agent's server is running")
            .SetSmallIcon(Resource.Drawable.icon)
            .Build();
    }
}
