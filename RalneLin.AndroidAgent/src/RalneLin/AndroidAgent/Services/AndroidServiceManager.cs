using System.Linq;
using Android.App;
using Android.Content;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.AndroidAgent.Components;
using RalneLin.AndroidAgent.Helpers;

namespace RalneLin.AndroidAgent.Services;

/// <summary>
/// Starts and stops the Android service that owns the HTTP server; it counts as running while
/// the system lists it in the HTTP service's process.
/// </summary>
public class AndroidServiceManager : IServiceManager
{
    public bool IsHttpServiceRunning => ActivityManager.FromContext(Application.Context)
        .FindServiceByName(Constants.HttpServiceProcess, Java.Lang.Class.FromType(typeof(HttpService)).Name)
        .Any();

    public void StartHttpService()
    {
        Application.Context.StartForegroundServiceSafe(NewServiceIntent());
    }

    public void StopHttpService()
    {
        Application.Context.StopService(NewServiceIntent());
    }

    static Intent NewServiceIntent()
    {
        return new Intent(Application.Context, typeof(HttpService));
    }
}
