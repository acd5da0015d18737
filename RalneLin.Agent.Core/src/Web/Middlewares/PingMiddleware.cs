/*
 * Answers /ping with 200 and the text OK for any HTTP method and logs the call; other paths go to
 * the next middleware.
 */
using Android.Runtime;
using RalneLin.Agent.Core.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Owin;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Web.Middlewares
{
	[Preserve(AllMembers = true)]
	public class PingMiddleware : OwinMiddleware
	{
		ILogger<PingMiddleware> _logger;
		public PingMiddleware(OwinMiddleware next) : base(next)
		{
			_logger = IoC.Services.GetRequiredService<ILogger<PingMiddleware>>();
		}

		public override Task Invoke(IOwinContext context)
		{
			// Segment matching accepts /ping and /ping/x but not /pings.
			if (context.Request.Path.StartsWithSegments(new PathString("/ping")))
			{
				context.Response.StatusCode = 200;

				_logger.LogInformation("{Method} on /ping ({Status})",
					context.Request.Method,
					context.Response.StatusCode);

				return context.Response.WriteAsync("OK");
			}

			return Next.Invoke(context);
		}
	}
}
