/*
 * Links a display using a token posted in the request form. It answers 400 when the token is
 * missing or blank, 204 when OEMService.LinkToken succeeds, and 412 with a short message when it
 * does not. It never calls the next middleware, so every request that reaches it ends here.
 */
using Android.Runtime;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Owin;
using System;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Web.Middlewares
{
	[Preserve(AllMembers = true)]
	public class OEMMiddleware : OwinMiddleware
	{
		public OEMMiddleware(OwinMiddleware next) : base(next) { }

		public override async Task Invoke(IOwinContext context)
		{
			// The body is read as a form whatever the method, so a token given only in the query
			// string is not seen.
			var form = await context.Request.ReadFormAsync();

			var token = form["token"];

			if (string.IsNullOrWhiteSpace(token))
			{
				context.Response.StatusCode = 400;
				return;
			}

			// OEMService is resolved inside a scope opened here, not from the request services.
			await IoC.BeginScope(IoC.Services, async services =>
			{
				if (await LinkTokenAsync(services, token))
				{
					context.Response.StatusCode = 204;
				}
				else
				{
					context.Response.StatusCode = 412;
					await context.Response.WriteAsync("Display not configured");
				}
			});
		}

		private static Task<bool> LinkTokenAsync(IServiceProvider services, string token)
		{
			var oemService = services.GetService<OEMService>();
			return oemService.LinkToken(token);
		}
	}
}
