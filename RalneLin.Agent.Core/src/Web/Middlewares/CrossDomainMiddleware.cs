/*
 * Answers any request whose path contains crossdomain.xml, in any letter case, with a fixed XML
 * cross-domain policy and status 200; every other request passes unchanged to the next middleware.
 */
using Android.Runtime;
using Microsoft.Owin;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Web.Middlewares
{
	[Preserve(AllMembers = true)]
	public class CrossDomainMiddleware : OwinMiddleware
	{
		public CrossDomainMiddleware(OwinMiddleware next)
			: base(next) { }

		public override async Task Invoke(IOwinContext context)
		{
			var response = context.Response;

			// The pattern has no anchors, so it matches anywhere in the path: /crossdomain.xml and
			// /a/CrossDomain.XML both take this branch.
			if (Regex.IsMatch(context.Request.Path.Value, @"crossdomain\.xml", RegexOptions.IgnoreCase))
			{
				response.ContentType = "application/xml";
				response.StatusCode = 200;

				await response.WriteAsync(
					@"<?xml version=""1.0""?>
								<!DOCTYPE cross-domain-policy SYSTEM ""http://www.macromedia.com/xml/dtds/cross-domain-policy.dtd"">
								<cross-domain-policy>
									<site-control permitted-cross-domain-policies=""all"" />
									<allow-access-from domain=""*"" secure=""false"" />
									<allow-http-request-headers-from domain=""*"" headers=""*"" secure=""false"" />
								</cross-domain-policy>");
			}
			else
			{
				await Next.Invoke(context);
			}
		}
	}
}
