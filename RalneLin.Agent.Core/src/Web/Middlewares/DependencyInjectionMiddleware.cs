/*
 * Wraps each request in a service scope from IoC.BeginScope, puts the root and scoped providers
 * into the OWIN environment, and logs when the request starts and ends. The extension methods
 * below read those two entries back, so later middleware that calls GetRequestServices depends on
 * this middleware having run earlier for the same request. Any exception from the rest of the
 * pipeline becomes status 500, is reported to telemetry and logged, and is not rethrown.
 */
using Android.Runtime;
using RalneLin.Agent.Core.Exceptions;
using RalneLin.Agent.Core.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Owin;
using System;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Web.Middlewares
{
	[Preserve(AllMembers = true)]
	public class DependencyInjectionMiddleware : OwinMiddleware
	{
		private readonly ILogger _logger;
		private readonly ITelemetryClient _telemetry;

		public DependencyInjectionMiddleware(OwinMiddleware next) : base(next)
		{
			_logger = IoC.Services.GetRequiredService<ILoggerFactory>().CreateLogger("OWIN");
			_telemetry = IoC.Services.GetRequiredService<ITelemetryClient>();
		}

		public override Task Invoke(IOwinContext context)
			=> IoC.BeginScope(IoC.Services, async services =>
			{
				try
				{
					_logger.LogInformation("Starting request - {Method} {URI}",
						context.Request.Method,
						context.Request.Uri);

					// Stored under the fixed keys that OwinContextExtensions reads; the request
					// provider is the one BeginScope passes to this callback.
					context.Set("application.applicationServices", IoC.Services);
					context.Set("application.requestServices", services);

					await Next.Invoke(context);

					_logger.LogInformation("Request completed - {Method} {URI} ({StatusCode})",
						context.Request.Method,
						context.Request.Uri,
						context.Response.StatusCode);
				}
				catch (Exception e)
				{
					// Set before logging so the failure log records 500; because the exception is
					// swallowed, middleware further out sees a completed request.
					context.Response.StatusCode = 500;

					var exc = new RalneLinOwinException(context.Request.Method, context.Request.Uri.ToString(), e);
					_telemetry.TrackException(exc);

					_logger.LogError(e, @"Request failed - {Method} {URI} ({StatusCode})",
						context.Request.Method,
						context.Request.Uri,
						context.Response.StatusCode);
				}
			});
	}

	public static class OwinContextExtensions
	{
		public static IServiceProvider GetApplicationServices(this IOwinContext context)
			=> context.Get<IServiceProvider>("application.applicationServices");

		public static IServiceProvider GetRequestServices(this IOwinContext context)
			=> context.Get<IServiceProvider>("application.requestServices");
	}
}
