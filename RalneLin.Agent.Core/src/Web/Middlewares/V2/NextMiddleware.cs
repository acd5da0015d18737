/*
 * Answers a duration request on the V2 agent API with the next item to show for that duration. It
 * asks AdvertisementService for the item using the configured template and the request's API
 * version. The item is wrapped with that version and written as an XML document under a Root
 * element.
 */
using ElemarJR.FunctionalCSharp;
using RalneLin.Agent.Core.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using RalneLin.Agent.Core.Services;
using RalneLin.Agent.Core.ViewModels;
using Microsoft.Owin;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace RalneLin.Agent.Core.Web.Middlewares.V2
{
    /// <summary>
    /// Keeps all members from being removed by the Android linker.
    /// </summary>
    [Android.Runtime.Preserve(AllMembers = true)]
    public class NextMiddleware : DurationBaseMiddleware
    {
        private readonly ILogger Logger;

        public NextMiddleware(OwinMiddleware next) : base(next)
        {
            // Resolved once from the root container when the middleware is built.
            Logger = IoC.Services.GetRequiredService<ILogger<NextMiddleware>>();
        }

        protected sealed override async Task<bool> RunDuration(IOwinContext context, short duration)
        {
            var advService = IoC.GetOrCreateService<AdvertisementService>(context.GetRequestServices());

            var version = GetApiVersion(context);

            var result = await advService.GetNextItemV2(duration, RalneLin.Models.Displays.TemplateType.Configured, version);

            var response = context.Response;
            // The XML is built in memory first, so a serialization failure sets status 500 before
            // any body bytes are written.
            using (var ms = new System.IO.MemoryStream())
            {
                try
                {
                    WriteXml(new AgentApiResult<ItemV2>(version, result), ms);

                    ms.Position = 0;

                    response.StatusCode = 200;
                    response.ContentType = "application/xml";
                    await ms.CopyToAsync(response.Body);
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "Failed to serialize response");
                    response.StatusCode = 500;
                }
            }
            return true;
        }

        private static string GetApiVersion(IOwinContext context)
        {
            // Falls back to "2.0" when the request matched no version.
            return context.GetMatchedVersion().Select(x => x.ToString()).GetOrElse("2.0");
        }

        private static void WriteXml(AgentApiResult<ItemV2> value, System.IO.Stream targetStream)
        {
            var doc = new XDocument(new XElement("Root", value.ToXml()));
            doc.Save(targetStream);
        }
    }
}
