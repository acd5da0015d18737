/*
 * Zips the files in the application's logs directory and delivers the archive. Delivery goes
 * either through a subclass-defined SendLogs or through an upload of the raw bytes to the API for
 * a display id. Both entry points first delete earlier zip archives, then write a new one named
 * from the current UTC time, then send it. Failures are logged under fixed event ids and never
 * rethrown to the caller.
 */
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Repository;
using Android.Runtime;

namespace RalneLin.Agent.Core.Services
{
    /// <summary>
    /// Subclasses provide only the SendLogs transport; zipping, cleanup and the remote upload live
    /// here.
    /// </summary>
    public abstract class LogSenderService
    {
        public const string EmailTarget = "support@vendor.example";
        public const string LogsMimeType = "application/zip";
        protected readonly ILogger Logger;
        private readonly ApplicationDirectories _appDirs;
        private readonly IRalneLinApiOld ralneLinApi;

        [Preserve]
        protected LogSenderService(ApplicationDirectories appDirs, ILogger<LogSenderService> logger, IRalneLinApiOld ralneLinApi)
        {
            Logger = logger;
            this.ralneLinApi = ralneLinApi;
            _appDirs = appDirs;
        }

        /// <summary>
        /// The outer catch covers failures while zipping; the inner catch logs a failed send
        /// together with the zip's name. Both use event id 9.
        /// </summary>
        public async Task ZipAndSendLogs()
        {
            try
            {
                var logsFile = await ZipToSendLogsImplementation();

                try
                {
                    await SendLogs(logsFile);
                }
                catch (Exception ex)
                {
                    Logger.LogError(9, ex, "Failed to send log file {LogFile}", logsFile.Name);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(9, ex, "Failed to send logs");
            }
        }

        /// <summary>
        /// A single catch covers both zipping and uploading, so the log does not say which step
        /// failed.
        /// </summary>
        public async Task ZipAndSendLogsRemote(int displayId)
        {
            try
            {
                var logsFile = await ZipToSendLogsImplementation();
                await RemoteSendLogs(displayId, logsFile);
            }
            catch (Exception ex)
            {
                Logger.LogError(9, ex, "Failed to send logs");
            }
        }

        protected abstract Task SendLogs(FileInfo file);

        /// <summary>
        /// The whole archive is read into a byte array before the API call, so the streams can be
        /// disposed on return while the call works from the array.
        /// </summary>
        protected Task RemoteSendLogs(int displayId, FileInfo file)
        {
            long numBytes = file.Length;
            using (var fileStream = file.OpenRead())
            {
                using (var br = new BinaryReader(fileStream))
                {
                    var log = br.ReadBytes((int)numBytes);
                    return ralneLinApi.RemoteSendLogsAsync(displayId, log);
                }
            }
        }

        /// <summary>
        /// Old zips are deleted before the new one is created, so only the freshly written archive
        /// survives. The name uses a year-month-day_hour-minute pattern.
        /// </summary>
        private async Task<FileInfo> ZipToSendLogsImplementation()
        {
            var logsDirectory = new DirectoryInfo(_appDirs.Logs);
            await DeleteOldZips(logsDirectory);

            var logsFile = new FileInfo(Path.Combine(logsDirectory.FullName,
                $"{DateTime.UtcNow:yyyy-MM-dd_hh-mm}.zip"));

            await ZipLogs(logsDirectory, logsFile);
            return logsFile;
        }

        private Task DeleteOldZips(DirectoryInfo logsDirectory)
        {
            return Task.Run(() =>
            {
                // Each deletion has its own try, so one locked file does not stop the rest;
                // failures use event id 11.
                foreach (var file in logsDirectory.EnumerateFiles("*.zip"))
                {
                    try
                    {
                        file.Delete();
                        Logger.LogInformation("Deleted log zip {ZipName}", file.Name);
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError(11, ex, "Could not delete old log's zip {ZipName}", file.Name);
                    }
                }

                Logger.LogInformation("Deleted old log zip files");
            });
        }

        private Task ZipLogs(DirectoryInfo logsDirectory, FileInfo logsFile)
        {
            return Task.Run(() =>
            {
                using (var zipFileStream = logsFile.OpenWrite())
                using (var archive = new ZipArchive(zipFileStream, ZipArchiveMode.Create))
                {
                    // Skipping .zip files keeps earlier archives and the archive being written,
                    // which sits in the same directory, out of the zip.
                    foreach (var log in logsDirectory.EnumerateFiles().Where(x => !x.Name.EndsWith(".zip")))
                    {
                        try
                        {
                            var zipLog = archive.CreateEntry(log.Name, CompressionLevel.Optimal);

                            // FileShare.ReadWrite lets this read log files that the logger still
                            // holds open for writing.
                            using (var logFile = File.Open(log.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
                            )
                            using (var zipLogFile = zipLog.Open())
                            {
                                logFile.CopyTo(zipLogFile);
                                Logger.LogInformation("Added {LogName} to {ZipName}", log.FullName,
                                    logsFile.Name);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing file is logged under event id 10 and skipped; the entry
                            // created for it stays in the archive, possibly empty.
                            Logger.LogError(10, ex, "Failed to add the log {LogFile} to the zip {ZipFile}", log.Name,
                                logsFile.Name);
                        }
                    }

                    // Flushes the stream before the archive and stream are disposed at the end of
                    // the using block.
                    zipFileStream.Flush();

                    Logger.LogInformation("Created log's zip {ZipName}", logsFile.Name);
                }
            });
        }
    }
}
