/*
 * Configures the dependency container once per process. It resolves the data, logs and temp
 * directories from the application context and moves logs from the older location under the data
 * directory. It then calls IoC.Init with the Android implementations and the process type name,
 * followed by IoC.EnsureInitialized. Later Bootstrap calls skip registration but still reach
 * EnsureInitialized.
 */
using System;
using System.IO;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.AndroidAgent.Services;

namespace RalneLin.AndroidAgent.Infrastructure;

public static class Bootstraper
{
    /// <summary>
    /// Set only after IoC.Init returns, so if Init throws, the flag stays false and the next
    /// Bootstrap call tries registration again.
    /// </summary>
    static bool started = false;

    public static void Bootstrap(ProcessType processType)
    {
        RegisterServices(processType);

        // IoC must be the laste.The bootstrapers which follow our relyed on the IoC services already registered.
        IoC.EnsureInitialized();
    }

    static void RegisterServices(ProcessType processType)
    {
        if (started)
            return;

        string dataPath = GetDataDir();
        string logsPath = GetLogsDir();
        string tempPath = GetTempDir();

        MoveLogsIfNecessary(dataPath, logsPath);

        IoC.Init<AndroidBasicDeviceInfoProvider>(
            new ApplicationDirectories(dataPath, logsPath, tempPath),
            typeof(AndroidServiceManager),
            typeof(AndroidLogSenderService),
            new Type[] {
                typeof(AndroidBuildInfoProvider)
            },
            MainApplication.Instance.TelemetryClient,
            processType.ToString());
        started = true;
    }

    static void MoveLogsIfNecessary(string dataPath, string logsPath)
    {
        string oldLogsPath = Path.Combine(dataPath, "logs");
        DirectoryInfo oldLogsDir = new DirectoryInfo(oldLogsPath);

        // Below KitKat the logs directory is dataPath/logs itself, so nothing moves. On newer
        // versions the logs live in external storage, and files move only when the old folder
        // still exists.
        if (oldLogsPath == logsPath || !oldLogsDir.Exists)
        {
            return;
        }
        DirectoryInfo logsDir = new DirectoryInfo(logsPath);

        // Clear old logs
        logsDir.Delete(true);
        logsDir.Create();

        // Move logs
        var logs = oldLogsDir.EnumerateFiles("*", SearchOption.AllDirectories);
        foreach (var log in logs)
        {
            // Files from nested folders are copied flat into the logs directory under their bare
            // file names.
            log.CopyTo(Path.Combine(logsDir.FullName, log.Name));
        }
        // Remove old logs
        oldLogsDir.Delete(true);
    }

    public static string GetLogsDir()
    {
        // KitKat is API 19, the level from which the external files directory is used for logs.
        if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Kitkat)
            return Android.App.Application.Context.ApplicationContext!.GetExternalFilesDir("logs")!.AbsolutePath;
        else
            return Path.Combine(GetDataDir(), "logs");
    }

    static string GetDataDir()
    {
        return (Android.App.Application.Context.ApplicationContext!.FilesDir!.AbsolutePath);
    }

    static string GetTempDir()
    {
        return (Android.App.Application.Context.ApplicationContext!.CacheDir!.AbsolutePath);
    }
}

public enum ProcessType
{
    Main,
    Restarter
}
