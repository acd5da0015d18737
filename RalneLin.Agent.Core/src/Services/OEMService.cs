/*
 * Links an OEM token to this installation's app token through the API. It returns true after the
 * call when an app token is set, and returns false without calling the API when the app token is
 * null, empty or whitespace.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using RalneLin.Agent.Core.Repository;
using RalneLin.Models.Ads;
using Microsoft.Extensions.Logging;
using static ElemarJR.FunctionalCSharp.Option;
using RalneLin.Agent.Core.Infrastructure;
using Android.Runtime;

namespace RalneLin.Agent.Core.Services
{
    [Inject(ServiceLifetime.Transient)]
    internal class OEMService
    {
        private readonly IRalneLinApiOld api;
        private readonly ApplicationSettings settings;

        [Preserve]
        public OEMService(ApplicationSettings settings, IRalneLinApiOld api)
        {
            this.settings = settings;
            this.api = api;
        }

        internal async Task<bool> LinkToken(string token)
        {
            if (!string.IsNullOrWhiteSpace(settings.TokenApp))
            {
                await api.LinkOEM(settings.TokenApp, token);
                return true;
            }

            return false;
        }
    }
}
