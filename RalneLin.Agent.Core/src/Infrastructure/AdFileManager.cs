/*
 * Keeps advertisement media files on local storage in step with the ads the agent should show. Ads
 * go onto a queue guarded by its own lock. DownloadNext takes them off one at a time and streams
 * each file over HTTP into a temp file. It checks the file by MD5 checksum or by Content-Length,
 * and only then moves it to a path built from the ad's type and file name. Failed downloads are
 * requeued after a delay, while DeleteFilesIfNeeds separately prunes the image and video folders
 * down to the file names the caller still wants.
 */
using RalneLin.Common;
using RalneLin.Models.Ads;
using Android.Runtime;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Infrastructure
{
    public class AdFileManager : IAdFileManager
    {
        private readonly ApplicationDirectories appDir;
        private readonly HttpClient httpClient;
        private readonly ILogger<AdFileManager> _logger;
        /// <summary>
        /// Ads waiting to download; this queue object is also the lock for every read and change of
        /// it and of isDownloading.
        /// </summary>
        private readonly Queue<AdvertisementAgentViewModel> DownloadQueue = new Queue<AdvertisementAgentViewModel>();

        /// <summary>
        /// Prefix put in front of a relative FileUri to make it absolute.
        /// </summary>
        private readonly string RalneLinRootUrl;
        /// <summary>
        /// Static, so the one-at-a-time rule holds across every instance. It is checked and set
        /// under the DownloadQueue lock, so two callers cannot both pass the check.
        /// </summary>
        private static bool isDownloading;
        /// <summary>
        /// How long a failed ad waits before it goes back to the queue.
        /// </summary>
        private static readonly TimeSpan RetryDelay = TimeSpan.FromMinutes(1);
        /// <summary>
        /// Counts DownloadNext runs for the log only; starting at 20, the first run logs 20 and the
        /// increment to 21 wraps it to 0, after which it cycles through 0 to 19.
        /// </summary>
        private int downloadNextCount = 20;

        [Preserve]
        public AdFileManager(ApplicationSettings settings, ILogger<AdFileManager> logger, HttpClient httpClient, ApplicationDirectories appDir)
        {
            _logger = logger;
            RalneLinRootUrl = settings.ApiEndpoint;
            this.httpClient = httpClient;
            this.appDir = appDir;
        }

        public async Task AddAdToDownloadQueueIfNew(AdvertisementAgentViewModel ad)
        {
            // Queueing comes first so DownloadNext can pick this ad up; if a download is already
            // running, DownloadNext returns at once and the running chain reaches the ad later.
            QueueDownload(ad);
            await DownloadNext();
        }

        private void QueueDownload(AdvertisementAgentViewModel ad)
        {
            lock (DownloadQueue)
            {
                // An ad whose FileUri is already queued is dropped, so one file is never queued
                // twice; an ad that is currently downloading has already left the queue, so it can
                // be queued again.
                if (IsNewUrl(ad.FileUri))
                    DownloadQueue.Enqueue(ad);
            }

        }

        /// <summary>
        /// Calling this also makes ad.FileUri absolute, through GetAdFileAbsolutePath.
        /// </summary>
        public bool AdvertisementNeedToBeDownloaded(AdvertisementAgentViewModel ad)
        {
            if (GetAdFileAbsolutePath(ad).Exists)
                return false;
            return true;
        }

        public FileInfo GetAdFileAbsolutePath(AdvertisementAgentViewModel ad)
        {
            var adDirName = GetAdTypeDirectoryName(ad);
            // This rewrites the ad's FileUri in place: with root R and relative '/media/b.png' it
            // becomes R + '/media/b.png', and the file b.png lands under PublicFiles/image or
            // PublicFiles/video.
            if (!ad.FileUri.IsAbsoluteUri)
                ad.FileUri = new Uri(RalneLinRootUrl + ad.FileUri.ToString());
            return new FileInfo(Path.Combine(appDir.PublicFiles, adDirName, Path.GetFileName(ad.FileUri.AbsolutePath)));
        }

        public string GetAdFileRelativePath(AdvertisementAgentViewModel ad)
        {
            FileInfo fileAbsolutePath = GetAdFileAbsolutePath(ad);
            // A forward slash joins folder and name, e.g. 'video/clip.mp4', whatever the
            // platform's path separator.
            return $"{GetAdTypeDirectoryName(ad)}/{fileAbsolutePath.Name}";
        }

        public void DeleteFilesIfNeeds(List<string> adsImageFileNames, List<string> adsVideoFileNames)
        {
            // A null or empty list means every file of that kind is deleted.
            var toDeleteAllImageFiles = adsImageFileNames == null || adsImageFileNames.Count == 0;
            var toDeleteAllVideoFiles = adsVideoFileNames == null || adsVideoFileNames.Count == 0;

            //Get all files

            var adsImagePath = appDir.Images;
            var adsVideoPath = appDir.Videos;
            DirectoryInfo imageDirectory = new DirectoryInfo(adsImagePath);
            // Stays empty when the folder is missing, so the loops below do nothing instead of
            // throwing.
            FileInfo[] imageFiles = { };
            if (Directory.Exists(adsImagePath))
            {
                imageFiles = imageDirectory.GetFiles();
            }
            _logger.LogInformation("Path to ads images is: " + adsImagePath);
            _logger.LogInformation("Path to ads videos is: " + adsVideoPath);

            if (toDeleteAllImageFiles)
            {
                _logger.LogInformation("Delete all advertisementImageFiles if existing...");
                foreach (FileInfo file in imageFiles)
                {
                    file.Delete();
                    _logger.LogInformation("Deleted adsImage file=" + file.FullName);
                }
            }

            DirectoryInfo videoDirectory = new DirectoryInfo(adsVideoPath);
            FileInfo[] videoFiles = { };
            if (Directory.Exists(adsVideoPath))
            {
                videoFiles = videoDirectory.GetFiles();
            }
            if (toDeleteAllVideoFiles)
            {

                _logger.LogInformation("Delete all advertisementVideoFiles if existing...");
                foreach (FileInfo file in videoFiles)
                {
                    file.Delete();
                    _logger.LogInformation("Deleted adsVideo file=" + file.FullName);
                }
            }

            // With both lists empty, everything is already deleted and the pruning below has
            // nothing to compare against.
            if (toDeleteAllImageFiles & toDeleteAllVideoFiles) return;
            if (!toDeleteAllImageFiles && adsImageFileNames.Count > 0 && imageFiles.Count() > 0)
            {
                foreach (FileInfo file in imageFiles)
                {
                    // Contains is an exact, case-sensitive match on the bare file name; e.g. with
                    // the list ['a.jpg'] and files a.jpg and b.jpg, only b.jpg is deleted.
                    if (!adsImageFileNames.Contains(file.Name))
                    {
                        _logger.LogInformation("Delete adsImageFile " + file.Name + " because doesn't exist in current list.");
                        file.Delete();
                    }
                }
            }
            if (!toDeleteAllVideoFiles && adsVideoFileNames.Count > 0 && videoFiles.Count() > 0)
            {
                foreach (FileInfo file in videoFiles)
                {
                    if (!adsVideoFileNames.Contains(file.Name))
                    {
                        _logger.LogInformation("Delete adsVideoFile " + file.Name + " because doesn't exist in current list.");
                        file.Delete();
                    }
                }
            }
        }

        public string GetAdTypeDirectoryName(AdvertisementAgentViewModel ad)
        {
            // Type 0 maps to image and any other value maps to video.
            return ad.Type != 0 ? "video" : "image";
        }

        /// <summary>
        /// Uses Uri equality against queued ads only; its caller holds the DownloadQueue lock.
        /// </summary>
        private bool IsNewUrl(Uri url) => !DownloadQueue.Any(x => x.FileUri == url);

        private AdvertisementAgentViewModel GetNextInQueue()
        {
            lock (DownloadQueue)
            {
                // Returns null for an empty queue instead of letting Dequeue throw; taking the
                // lock again inside DownloadNext's lock works because Monitor locks are re-entrant
                // on the same thread.
                if (DownloadQueue.Any())
                    return DownloadQueue.Dequeue();
            }

            return null;
        }

        /// <summary>
        /// Drains the queue by calling itself after each file. A failed ad is requeued at the back
        /// after RetryDelay, so a file that always fails is retried once every RetryDelay.
        /// </summary>
        public async Task DownloadNext()
        {
            // Yield hands control back before the lock and the download, so none of this work runs
            // synchronously inside the caller's call.
            await Task.Yield();

            AdvertisementAgentViewModel ad;
            lock (DownloadQueue)
            {
                if (isDownloading) return;

                ad = GetNextInQueue();
                // The flag is set only when an ad was taken, so an empty queue leaves it false and
                // ends the chain.
                isDownloading = ad != null;
            }
            if (ad != null)
            {
                FileInfo destination = null;
                try
                {
                    _logger.LogInformation($"Run DownloadNext()... with downloadNextCount={downloadNextCount}");
                    if (++downloadNextCount >= 20)
                        downloadNextCount = 0;

                    destination = GetAdFileAbsolutePath(ad);
                    await DownloadFile(ad, destination);

                    _logger.LogInformation("Downloaded file {File} to {Destination}", ad.FileUri, destination?.Name);
                }
                catch (DirectoryNotFoundException)
                {
                    // A missing folder is created, and this ad is requeued to be downloaded into it.
                    // If the path lookup itself threw, destination is still null here.
                    if (!destination.Directory.Exists)
                    {
                        destination.Directory.Create();
                    }
                    QueueDownload(ad);
                }
                catch (Exception e)
                {
                    if (e is HttpRequestException)
                    {
                        _logger.LogWarning(1, e, "Failed to download the advertisement's file {File} to {Destination}", ad.FileUri, destination?.Name);
                    }
                    else
                    {
                        _logger.LogError(2, e, "Failed to download the advertisement's file {File} to {Destination}", ad.FileUri, destination?.Name);
                    }
                    // Every other failure, HTTP or not, puts the ad back at the end of the queue
                    // after RetryDelay, and downloads it then.
                    _ = Task.Delay(RetryDelay).ContinueWith(t => AddAdToDownloadQueueIfNew(ad));
                }
                finally
                {
                    // Cleared before the recursive call below; otherwise that call would see the
                    // flag set and return at once, stalling the queue.
                    isDownloading = false;
                }

                // Call again until we're out of files to download
                await DownloadNext();
            }
        }
        private async Task DownloadFile(AdvertisementAgentViewModel ad, FileInfo destination)
        {
            // Data goes to a temp file of the same name first, so the destination is replaced only
            // by a file that passed the check.
            FileInfo tempFile = appDir.GetTempDir().GetFile(destination.Name);

            using HttpResponseMessage response = await httpClient.GetAsync(ad.FileUri, HttpCompletionOption.ResponseHeadersRead);
            // A non-success status throws HttpRequestException, which DownloadNext logs as a
            // warning and retries after RetryDelay.
            response.EnsureSuccessStatusCode();

            long? fileLength;
            // FileMode.Create truncates any temp file left from an earlier attempt.
            using (var write = tempFile.Open(FileMode.Create, FileAccess.Write, FileShare.None))
            {
                await response.Content.CopyToAsync(write);

                // Content-Length may be absent, e.g. for chunked responses, leaving null.
                fileLength = response.Content.Headers.ContentLength;
            }

            // When the check fails, the temp file is deleted without an exception, so DownloadNext
            // logs the download as done and does not requeue the ad.
            if (await IsFileOKAfterDownload(ad, tempFile, fileLength))
            {
                destination.DeleteIfExists();
                tempFile.MoveTo(destination.FullName);
            }
            else
            {
                tempFile.Delete();
            }
        }

        private static async Task<bool> IsFileOKAfterDownload(AdvertisementAgentViewModel ad, FileInfo file,
            long? fileLength)
        {
            // A non-blank checksum takes precedence; the length check runs only when there is
            // none.
            if (string.IsNullOrWhiteSpace(ad.Checksum))
            {
                if (fileLength.HasValue)
                {
                    return file.Length == fileLength.Value;
                }
            }
            else
            {
                var actualHash = await HashUtil.GetMD5Async(file);
                // String Equals is ordinal and case-sensitive, so the checksum must match
                // HashUtil.GetMD5Async's output exactly, letter case included.
                return ad.Checksum.Equals(actualHash);
            }

            return true; // no file length or checksum provided. can't do verification.
        }
    }
}
