using System.Threading;
using System.Threading.Tasks;
using RalneLin.Agent.Core.Repository;
using RalneLin.Models.Displays;
using Refit;

namespace RalneLin.Agent.Core.Infrastructure
{
    /// <summary>
    /// Pairing calls of the network's API. Neither carries a token: the display has none yet.
    /// </summary>
    public interface IRalneLinApiV1
    {
        /// <summary>
        /// Asks for a new pin; the answer is a bare JSON string.
        /// </summary>
        [Post("/api/v1/pins")]
        Task<JsonStringWrapper> MakePairCodeAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Answers the display's token once the pin was confirmed on the site, an empty answer
        /// while it is not, and 404 (ApiException) when the pin expired or is unknown.
        /// </summary>
        [Post("/api/v1/pins/{pairCode}/pair")]
        Task<string> PairDeviceAsync(string pairCode, [Body] PairCodeHelper helper, CancellationToken cancellationToken);
    }
}
