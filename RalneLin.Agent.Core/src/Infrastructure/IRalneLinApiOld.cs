using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RalneLin.Models.Ads;
using RalneLin.Models.Displays;
using Refit;

namespace RalneLin.Agent.Core.Infrastructure
{
    /// <summary>
    /// The agent's calls of the network's API. Calls that take no token send TokenApp as a bearer
    /// token (the client's AuthorizationHeaderValueGetter).
    /// </summary>
    public interface IRalneLinApiOld
    {
        /// <summary>
        /// Pings with device info and print logs (null only fetches) and answers the display.
        /// </summary>
        [Post("/api/agent/ping")]
        [Headers("Authorization: Bearer")]
        Task<AgentDisplayModel> RefreshInfo([Body] PingModel ping);

        /// <summary>
        /// Reserves the next ad of the duration; lastPrintId counts as played. PrintId is null when
        /// there is no ad.
        /// </summary>
        [Get("/api/agent/{tokenApp}/next")]
        Task<AdvertisementAgentViewModel> GetNextAdvertisement(string tokenApp, short duration, Guid lastPrintId);

        [Get("/api/agent/{tokenApp}/advertisements")]
        Task<List<AdvertisementByDisplayViewModel>> FindAdvertisementsByDisplay(string tokenApp);

        [Post("/api/agent/{tokenApp}/oem")]
        Task LinkOEM(string tokenApp, [Query] string token);

        /// <summary>
        /// Uploads a zip of the agent's logs.
        /// </summary>
        [Post("/api/agent/displays/{displayId}/logs")]
        [Headers("Authorization: Bearer")]
        Task RemoteSendLogsAsync(int displayId, [Body] byte[] logs);
    }
}
