/*
 * Sets the current thread's culture and UI culture from the current display's language, or en when
 * there is no display or language, and then passes the request on.
 */
using Android.Runtime;
using RalneLin.Agent.Core.Infrastructure;
using Microsoft.Owin;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Web.Middlewares
{
    [Preserve(AllMembers = true)]
    public class SetCultureMiddleware : OwinMiddleware
    {
        private readonly ApplicationSettings settings = IoC.GetOrCreateService<ApplicationSettings>(IoC.Services);

        public SetCultureMiddleware(OwinMiddleware next) : base(next) { }

        public override async Task Invoke(IOwinContext context)
        {
            // Read on every request, so a changed display language takes effect from the next
            // request; a culture name that .NET does not know makes GetCultureInfo throw.
            var lang = settings.CurrentDisplay?.Language ?? "en";
            var cultureInfo = CultureInfo.GetCultureInfo(lang);

            Thread.CurrentThread.CurrentUICulture = cultureInfo;
            Thread.CurrentThread.CurrentCulture = cultureInfo;

            await Next.Invoke(context);
        }
    }
}
