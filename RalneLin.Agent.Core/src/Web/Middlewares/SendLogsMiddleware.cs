/*
 * On /send, or any path below it, zips and uploads the logs through LogSenderService and answers
 * 200 OK; other paths go to the next middleware.
 */
using Android.Runtime;
using RalneLin.Agent.Core.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Owin;
using System;
using RalneLin.Agent.Core.Infrastructure;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Web.Middlewares
{
	[Preserve(AllMembers = true)]
	public class SendLogsMiddleware : OwinMiddleware
	{
		readonly LogSenderService _logsSender;

		public SendLogsMiddleware(OwinMiddleware next) : base(next) =>
			_logsSender = IoC.Services.GetRequiredService<LogSenderService>();

		public override async Task Invoke(IOwinContext context)
		{
			if (!context.Request.Path.StartsWithSegments(new PathString("/send")))
			{
				await Next.Invoke(context);
				return;
			}

			try
			{
				await _logsSender.ZipAndSendLogs();
				context.Response.StatusCode = 200;
				await context.Response.WriteAsync("OK");
			}
			catch (Exception ex)
			{
				// On failure the status becomes 500 and the exception text is written; the
				// exception is then rethrown so it still reaches whatever awaits this middleware.
				context.Response.StatusCode = 500;
				context.Response.Write(ex.ToString());
				throw;
			}
		}
	}
}
