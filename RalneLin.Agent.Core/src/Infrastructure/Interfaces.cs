using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalneLin.Models.Ads;
using RalneLin.Models.Common;
using Newtonsoft.Json.Linq;

namespace RalneLin.Agent.Core.Infrastructure
{
    /// <summary>
    /// Starts and stops the platform's service that hosts the HTTP server.
    /// </summary>
    public interface IServiceManager
    {
        bool IsHttpServiceRunning { get; }

        void StartHttpService();

        void StopHttpService();
    }

    public interface ITelemetryClient
    {
        void TrackEvent(string eventName);

        void TrackException(Exception exception);
    }

    /// <summary>
    /// One part of the device info that the ping sends; the parts are merged into one JSON object.
    /// </summary>
    public interface IDeviceInfoProvider
    {
        Task<JObject> GetInfo();
    }

    public interface IAdFileManager
    {
        bool AdvertisementNeedToBeDownloaded(AdvertisementAgentViewModel ad);

        Task AddAdToDownloadQueueIfNew(AdvertisementAgentViewModel ad);

        string GetAdFileRelativePath(AdvertisementAgentViewModel ad);

        void DeleteFilesIfNeeds(List<string> adsImageFileNames, List<string> adsVideoFileNames);
    }

    public interface IDownloadItem
    {
        Uri Url { get; }

        string FileName { get; }

        FilePath Path { get; }

        FileType Type { get; }

        /// <summary>
        /// Whatever the caller attached to the download, e.g. a placeholder's duration.
        /// </summary>
        object State { get; }
    }

    public static class EventIds
    {
        public const int PairCodeExpired = 15;
    }
}
