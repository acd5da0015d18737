/*
 * Downloads files one at a time on a dedicated background thread into folders chosen by each
 * item's path and type. QueueItem works out the destination file: if it is already on disk it
 * reports true, otherwise it hands the item to AddItemToQueue, which skips duplicates, and reports
 * false. The worker takes items in FIFO order and streams each one to a temp file. It checks the
 * size against the response's Content-Length, moves the file into place and dispatches a
 * DownloadCompletedAction. Any failed item is put back in the queue after RetryDelay, and Dispose
 * waits for the worker to drain the queue.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using RalneLin.Models.Common;
using ElemarJR.FunctionalCSharp;
using Microsoft.Extensions.Logging;
using RalneLin.Agent.Core.Exceptions;
using RalneLin.Agent.Core.Infrastructure.Messaging;
using RalneLin.Agent.Core.Infrastructure.Messaging.Actions;
using RalneLin.Agent.Core.Helpers;
using RalneLin.Common;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace RalneLin.Agent.Core.Infrastructure
{
    class DownloadManager : IDisposable
    {
        private readonly IMessageDispatcher dispatcher;
        private readonly ILogger<DownloadManager> logger;
        private readonly ApplicationDirectories appDir;
        private readonly Thread processThread;
        /// <summary>
        /// Holds pending items in FIFO order; AddItemToQueue also locks on it so that its duplicate
        /// check and its add happen as one step.
        /// </summary>
        private readonly BlockingCollection<IDownloadItem> downloadQueue = new BlockingCollection<IDownloadItem>(new ConcurrentQueue<IDownloadItem>());
        private readonly HttpClient httpClient;
        private readonly Uri RalneLinRootUrl;
        /// <summary>
        /// How long a failed item waits before it goes back to the queue.
        /// </summary>
        private static readonly TimeSpan RetryDelay = TimeSpan.FromMinutes(1);

        private bool disposed;
        /// <summary>
        /// URL of the item the worker is downloading, or null between downloads; AddItemToQueue
        /// reads it so that an item in flight is not queued again.
        /// </summary>
        private Uri currentDownload;

        [Android.Runtime.Preserve()]
        public DownloadManager(ApplicationDirectories appDir, ILogger<DownloadManager> logger, HttpClient httpClient, ApplicationSettings appSettings, IMessageDispatcher dispatcher)
        {
            this.appDir = appDir;
            this.logger = logger;
            this.httpClient = httpClient;
            this.dispatcher = dispatcher;
            RalneLinRootUrl = new Uri(appSettings.ApiEndpoint);
            // The worker starts here, so it is already blocked on the queue before the first
            // QueueItem call; as a background thread it does not keep the process alive.
            processThread = new Thread(ProcessQueue) {
                IsBackground = true
            };
            processThread.Start();
        }

        /// <summary>
        /// Success true means the destination file is already on disk; success false means the item
        /// went to AddItemToQueue, which may still skip it as a duplicate. A failure means no
        /// directory exists for the item's path and type, and nothing is queued. A null item throws
        /// instead of returning a failure.
        /// </summary>
        public Try<ArgumentException, bool> QueueItem(IDownloadItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException();
            }

            return GetItemFile(item).Map(file =>
            {
                if (file.Exists)
                {
                    logger.LogInformation("The file already exist in the Disk. Won't add it to the queue");
                    return true;
                }

                AddItemToQueue(item);
                return false;
            });
        }

        internal void DeleteFileForItem(IDownloadItem item) =>
            GetItemFile(item).GetSuccessOrThrow().DeleteIfExists();

        private void AddItemToQueue(IDownloadItem item)
        {
            lock (downloadQueue)
            {
                // Two checks: the item being downloaded is matched by URL, and queued items by
                // Equals, which compares only file name, path and type.
                if (currentDownload == item.Url || downloadQueue.Any(x => x.Equals(item)))
                {
                    logger.LogInformation("The item is already in the queue. Won't add it again");
                    return;
                }
                downloadQueue.Add(item);
                logger.LogInformation("Item added to the Queue. {URL}", item.Url);
            }
        }

        /// <summary>
        /// A failure from GetItemFullDirectory is carried through both Map steps, so no FileInfo is
        /// built for it.
        /// </summary>
        private Try<ArgumentException, FileInfo> GetItemFile(IDownloadItem item)
        {
            // Example: an Image item under Advertisements named "a.jpg" maps to PublicFiles/image/a.jpg.
            return GetItemFullDirectory(item)
                    .Map(path => $"{path}{Path.DirectorySeparatorChar}{item.FileName}")
                    .Map(path => new FileInfo(path));
        }

        /// <summary>
        /// The temp file takes the destination's file name, so same-named files bound for different
        /// directories share one temp path; the single worker downloads them one after another.
        /// </summary>
        private FileInfo GetTempFile(FileInfo realDestination) =>
            appDir.GetTempDir().GetFile(realDestination.Name);

        /// <summary>
        /// Advertisements resolve to an image or video subfolder of PublicFiles, Placeholders go to
        /// PlaceholderFiles whatever the type, and any other path is a failure. The plain string
        /// returns convert to successful results.
        /// </summary>
        private Try<ArgumentException, string> GetItemFullDirectory(IDownloadItem item)
        {
            switch (item.Path)
            {
                case FilePath.Advertisements:
                    return GetAdTypeDirectoryName(item)
                           .Map(adPath => Path.Combine(appDir.PublicFiles, adPath));
                case FilePath.Placeholders:
                    return appDir.PlaceholderFiles;
                default:
                    return new Try<ArgumentException, string>(new ArgumentException("Unsupported Path", nameof(item)));
            }
        }

        private static Try<ArgumentException, string> GetAdTypeDirectoryName(IDownloadItem item)
        {
            switch (item.Type)
            {
                case FileType.Image:
                    return "image";
                case FileType.Video:
                    return "video";
                default:
                    return new Try<ArgumentException, string>(new ArgumentException("Unknown Type", nameof(item)));
            }
        }

        /// <summary>
        /// Runs on the worker thread until TryGetNextItem reports the queue completed and empty.
        /// Every error is logged and the item requeued, so one bad item does not stop the loop.
        /// </summary>
        private void ProcessQueue()
        {
            logger.LogInformation("ProcessQueue started");
            while (TryGetNextItem(out IDownloadItem item))
            {
                using (logger.BeginScope("Downloading file {FileName} from {Url} for {FilePath}", 
                                         item.FileName, item.Url, item.Path))
                {
                    try
                    {
                        // Blocking is acceptable because this is the dedicated worker thread, so
                        // downloads run strictly one at a time. GetResult throws the download's own
                        // exception, so a network error reaches its handler below.
                        DoDownload(item).GetAwaiter().GetResult();
                        logger.LogInformation("Downloaded successful");
                    }
                    catch (HttpRequestException ex)
                    {
                        logger.LogWarning(0, ex, "Network error downloading item");
                        // A failed item goes back to the tail of the queue after RetryDelay, with no
                        // attempt limit.
                        RequeueLater(item);
                    }
                    catch (Exception ex)
                    {
                        logger.LogError(0, ex, "Error downloading item");
                        RequeueLater(item);
                    }
                    finally
                    {
                        // Cleared whatever the outcome, so a later requeue or QueueItem for the
                        // same URL is no longer rejected as in flight.
                        currentDownload = null;
                    }
                }
            }
            logger.LogInformation("ProcessQueue ended");
        }

        /// <summary>
        /// Puts a failed item back in the queue once RetryDelay has passed, so the worker goes on
        /// with the others meanwhile. A manager that Dispose has completed or disposed by then
        /// takes no more items, and the item is dropped.
        /// </summary>
        private void RequeueLater(IDownloadItem item) =>
            Task.Delay(RetryDelay).ContinueWith(_ =>
            {
                try
                {
                    // Goes through the usual duplicate check, so if the item was queued again
                    // during the delay it is not added twice.
                    AddItemToQueue(item);
                }
                catch (InvalidOperationException)
                {
                }
            });

        private bool TryGetNextItem(out IDownloadItem item)
        {
            // The thread will wait on this loop if an item cannot be taken
            if (downloadQueue.TryTake(out item, Timeout.Infinite))
            {
                // Set before the download starts so that AddItemToQueue already treats this URL as
                // in flight.
                currentDownload = item.Url;
                return true;
            }
            return false;
        }

        private async Task DoDownload(IDownloadItem item)
        {
            // Throws if the item has no valid directory; ProcessQueue catches that as a general
            // error and requeues the item.
            var destination = GetItemFile(item).GetSuccessOrThrow();
            // Download to a temporary location
            var tempFile = GetTempFile(destination);
            logger.LogInformation("Downloading file {Url} to {Path}", item.Url, destination.FullName);
            var fileLength = await DownloadItemToFileAsync(item, tempFile);
            // The temp file replaces the destination only after the length check, so a partial
            // download never overwrites a good existing file.
            if (IsFileOKAfterDownload(item, tempFile, fileLength))
            {
                destination.Directory.CreateIfNecessary();
                // Deleted first because FileInfo.MoveTo throws when the target already exists.
                destination.DeleteIfExists();
                tempFile.MoveTo(destination.FullName);
                // Dispatched only after the move, so listeners find the file at its final path.
                SendDownloadComplete(item, destination);
            }
            else
            {
                // The corrupt temp file is removed, and the exception reaches ProcessQueue's
                // general handler, which requeues the item.
                tempFile.Delete();
                throw new DownloadCorrupedException(destination);
            }
            logger.LogInformation("Downloaded file {FilePath} from {FileUrl}", destination.FullName, item.Url);
        }

        /// <summary>
        /// Unlike QueueItem, an item whose path cannot be resolved yields false here instead of a
        /// failure.
        /// </summary>
        internal bool FileExists(IDownloadItem download)
        {
            return GetItemFile(download).Match(
                err => false,
                file => file.Exists
            );
        }

        private void SendDownloadComplete(IDownloadItem item, FileInfo destination)
        {
            dispatcher.Dispatch(new DownloadCompletedAction(item));
        }

        /// <summary>
        /// The destination parameter receives the temp file here. A response with no Content-Length
        /// passes unchecked; otherwise the sizes must match, so a header of 2048 bytes with 1500
        /// bytes on disk fails.
        /// </summary>
        private static bool IsFileOKAfterDownload(IDownloadItem item, FileInfo destination, long? fileLength)
        {
            return fileLength == null || fileLength == destination.Length;
        }

        private async Task<long?> DownloadItemToFileAsync(IDownloadItem item, FileInfo file)
        {
            file.Directory.CreateIfNecessary();
            // ResponseHeadersRead returns as soon as the headers arrive, so the body streams to
            // disk instead of being buffered in memory.
            using (HttpResponseMessage response = await httpClient.GetAsync(item.Url, HttpCompletionOption.ResponseHeadersRead))
            {
                // A non-success status throws HttpRequestException, which ProcessQueue logs as a
                // network error.
                response.EnsureSuccessStatusCode();
                using (Stream contentStream = await response.Content.ReadAsStreamAsync())
                {
                    // FileMode.Create truncates any temp file left behind by an earlier failed
                    // attempt.
                    using (Stream targetStream = file.Open(FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        await contentStream.CopyToAsync(targetStream);
                    }
                }
                // Returns the length the server declared, not the bytes written;
                // IsFileOKAfterDownload compares the two.
                return response.Content.Headers.ContentLength;
            }
        }

        /// <summary>
        /// CompleteAdding lets the worker finish what is still queued, and Join blocks until it
        /// has, so Dispose waits for every pending download to succeed or fail. Items that fail
        /// during this drain are dropped later by RequeueLater.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
            {
                return;
            }

            downloadQueue.CompleteAdding();
            processThread.Join();
            downloadQueue.Dispose();
            GC.SuppressFinalize(this);
            disposed = true;
        }

        ~DownloadManager()
        {
            Dispose();
        }

        public IDownloadItem CreateDownloadItem(Uri url, FileType type, FilePath path, object state = null)
        {
            // A relative URL is resolved against ApiEndpoint by the Uri rules: with a base path
            // ending in /api/, files/a.jpg becomes /api/files/a.jpg, while a base path without the
            // trailing slash loses its last segment.
            return new DownloadItem(url.IsAbsoluteUri ? url : new Uri(RalneLinRootUrl, url), type, path, state);
        }

        private sealed class DownloadItem : IDownloadItem
        {
            public DownloadItem(Uri url, FileType type, FilePath path, object state)
            {
                Url = url ?? throw new ArgumentNullException(nameof(url));
                // Keeps the last URL segment and strips any query string, so img/a.jpg?v=2 gives
                // a.jpg.
                FileName = Regex.Replace(System.IO.Path.GetFileName(url.ToString()), @"(\?.*)?$", "");
                Type = type;
                Path = path;
                State = state;
            }

            public Uri Url { get; }
            public string FileName { get; }
            public FilePath Path { get; }
            public FileType Type { get; }
            public object State { get; }

            /// <summary>
            /// Equality, and so the hash code, ignores Url and State, so items with the same file
            /// name, path and type count as the same download even when they come from different
            /// URLs.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (ReferenceEquals(this, obj))
                {
                    return true;
                }
                if (!(obj is IDownloadItem other))
                {
                    return false;
                }
                return FileName.Equals(other.FileName) &&
                    Path == other.Path &&
                    Type == other.Type;
            }

            /// <summary>
            /// Combines the same three fields that Equals compares, so equal items get equal hash
            /// codes.
            /// </summary>
            public override int GetHashCode()
            {
                var hashCode = 1808816519;
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(FileName);
                hashCode = hashCode * -1521134295 + Path.GetHashCode();
                hashCode = hashCode * -1521134295 + Type.GetHashCode();
                return hashCode;
            }
        }
    }
}
