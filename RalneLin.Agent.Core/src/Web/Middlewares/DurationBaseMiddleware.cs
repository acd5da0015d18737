/*
 * Base for middleware that treats a GET or POST whose whole path is a number as a duration: the
 * subclass's RunDuration handles it, and everything else goes to Else, which by default calls the
 * next middleware.
 */
using Android.Runtime;
using Microsoft.Owin;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Web.Middlewares
{
	[Preserve(AllMembers = true)]
	public abstract class DurationBaseMiddleware : OwinMiddleware
	{
		protected abstract Task<bool> RunDuration(IOwinContext context, short duration);

		protected DurationBaseMiddleware(OwinMiddleware next) : base(next)
		{
		}

		public override async Task Invoke(IOwinContext context)
		{
			if (context.Request.Method == "GET" || context.Request.Method == "POST")
			{
				// Slashes are trimmed first, so /30 and /30/ both give 30; text, an empty path, or
				// a value outside the short range such as /40000 fails to parse and goes to Else.
				var handling = short.TryParse(context.Request.Path.Value.Trim('/'), out var duration);

				if (handling)
					handling = await RunDuration(context, duration);

				// A RunDuration result of false also falls through to Else.
				if (handling)
					return;
			}

			await Else(context);
		}

		protected virtual Task Else(IOwinContext context) => Next.Invoke(context);
	}
}
