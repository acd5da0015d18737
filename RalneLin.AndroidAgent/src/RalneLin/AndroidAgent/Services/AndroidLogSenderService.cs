using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Support.V4.Content;
using Microsoft.Extensions.Logging;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Services;

namespace RalneLin.AndroidAgent.Services;

/// <summary>
/// Shares the logs' zip by e-mail: the user picks the mail app, which reads the zip through the
/// app's file provider.
/// </summary>
public class AndroidLogSenderService : LogSenderService
{
    public AndroidLogSenderService(ApplicationDirectories appDirs, ILogger<LogSenderService> logger, IRalneLinApiOld ralneLinApi)
        : base(appDirs, logger, ralneLinApi)
    {
    }

    protected override Task SendLogs(FileInfo file)
    {
        var context = Application.Context;
        var uri = FileProvider.GetUriForFile(context, Constants.FileProviderAuthority, new Java.IO.File(file.FullName));

        var intent = new Intent(Intent.ActionSend);
        intent.SetType(LogsMimeType);
        intent.PutExtra(Intent.ExtraEmail, new[] { EmailTarget });
        intent.PutExtra(Intent.ExtraSubject, file.Name);
        intent.PutExtra(Intent.ExtraStream, uri);
        // The mail app may read the zip only through this grant; NewTask because the
        // application context has no activity task.
        intent.AddFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.NewTask);
        context.StartActivity(intent);

        Logger.LogInformation("Shared log zip {ZipName}", file.Name);
        return Task.CompletedTask;
    }
}
