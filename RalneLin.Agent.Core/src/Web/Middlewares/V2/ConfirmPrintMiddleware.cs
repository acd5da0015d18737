/*
 * Confirms that a print was shown. For a numeric duration path it reads the printId query value;
 * if that parses as a GUID, it calls AdvertisementService.ConfirmPrint with it and the duration
 * and answers 200 OK. Otherwise it answers 400 with a plain-text message. Every numeric path ends
 * here either way.
 */
using Android.Runtime;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Owin;
using System;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Web.Middlewares.V2
{
	[Preserve(AllMembers = true)]
	public class ConfirmPrintMiddleware : DurationBaseMiddleware
	{
		private readonly ILogger<ConfirmPrintMiddleware> logger;

		public ConfirmPrintMiddleware(OwinMiddleware next) : base(next)
		{
			logger = IoC.Services.GetRequiredService<ILogger<ConfirmPrintMiddleware>>();
		}

		protected override async Task<bool> RunDuration(IOwinContext context, short duration)
		{
			var res = context.Response;

			var printIdStr = context.Request.Query.Get("printId");
			logger.LogInformation("Caught printId from QueryString: {printIdStr}", printIdStr);

			// A missing printId fails here without reaching the parser; Guid.TryParse accepts the
			// common forms, with or without hyphens or braces.
			if (!string.IsNullOrWhiteSpace(printIdStr)
				&& Guid.TryParse(printIdStr, out var printId))
			{
				logger.LogInformation("Parsed printId from QueryString ({printId}). Confirming it.", printId);
				AdvertisementService.ConfirmPrint(printId, duration);
				res.StatusCode = 200;

				await res.WriteAsync("OK");
			}
			else
			{
				logger.LogWarning("Could not parse printId: {printIdStr}", printIdStr);
				res.StatusCode = 400;
				res.ContentType = "text/plain; charset=utf-8";
				// Plain text with nosniff keeps the echoed printId value from being treated as
				// another content type by the client.
				res.Headers.Set("X-Content-Type-Options", "nosniff");

				await res.WriteAsync("Could not parse print id: " + printIdStr);
			}

			return true;
		}
	}
}
