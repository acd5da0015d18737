/*
 * Routes requests to separately configured sub-pipelines by API version. UseVersionedApi lets the
 * caller register one branch per version on a VersionedApiOptionsBuilder, then installs
 * VersionedApiMiddleware, which builds each branch into an OWIN app function. For each request the
 * version comes from the query string or a header, falling back to the default. The highest
 * configured version not above it handles the request, in a copy of the environment that records
 * both versions. A branch that passes the request on rejoins the main pipeline at this
 * middleware's next component, using the original context.
 */
using Android.Runtime;
using RalneLin.Agent.Core.Exceptions;
using ElemarJR.FunctionalCSharp;
using Microsoft.Owin;
using Owin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace RalneLin.Agent.Core.Web.Middlewares
{
	public static class VersionedApiExtensions
	{
		public static IAppBuilder UseVersionedApi(this IAppBuilder app, Action<VersionedApiOptionsBuilder> optionsBuilder)
		{
			if (app == null)
			{
				throw new ArgumentNullException(nameof(app));
			}

			if (optionsBuilder == null)
			{
				throw new ArgumentNullException(nameof(optionsBuilder));
			}

			var options = new VersionedApiOptionsBuilder(app);

			// Branches are registered during this callback, before the middleware is built from
			// the finished options.
			optionsBuilder(options);

			return app.Use<VersionedApiMiddleware>(options);
		}

		/// <summary>
		/// Read from the copied environment, so they only give a value inside a version branch; the
		/// requested version holds the default when the request named none.
		/// </summary>
		public static Option<Version> GetRequestedVersion(this IOwinContext context)
			=> context.Get<Version>(VersionedApiMiddleware.RequestedVersionKey);

		public static Option<Version> GetMatchedVersion(this IOwinContext context)
			=> context.Get<Version>(VersionedApiMiddleware.MatchedVersionKey);
	}

	public class VersionedApiOptionsBuilder
	{
		readonly IAppBuilder app;
		readonly Dictionary<Version, IAppBuilder> configuredVersions;
		/// <summary>
		/// Used when the request names no version that parses; if no branch is at or below it,
		/// requests go straight to the next middleware.
		/// </summary>
		public Version DefaultVersion { get; set; } = new Version(1, 0);

		public VersionedApiOptionsBuilder(IAppBuilder app)
		{
			this.app = app ?? throw new ArgumentNullException(nameof(app));

			configuredVersions = new Dictionary<Version, IAppBuilder>();
			ConfiguredVersions = new ReadOnlyDictionary<Version, IAppBuilder>(configuredVersions);
		}

		public IReadOnlyDictionary<Version, IAppBuilder> ConfiguredVersions { get; }

		public VersionedApiOptionsBuilder AddVersion(Version version, Action<IAppBuilder> configuration)
		{
			if (version == null)
			{
				throw new ArgumentNullException(nameof(version));
			}

			if (configuration == null)
			{
				throw new ArgumentNullException(nameof(configuration));
			}

			// Each version gets its own builder, created from the main app and configured on its
			// own; adding the same version twice throws from Dictionary.Add.
			var branchApp = app.New();
			configuration(branchApp);

			configuredVersions.Add(version, branchApp);

			return this;
		}
	}

	public sealed class VersionedApiMiddleware : OwinMiddleware
	{
		public const string RequestedVersionKey = "ralnelin.RequestedVersion";
		public const string MatchedVersionKey = "ralnelin.MatchedVersion";

		private const string OriginalOwinContext = "ralnelin.originalContext";

		private readonly Dictionary<Version, Func<IDictionary<string, object>, Task>> configuredVersions;
		private readonly Version defaultVersion;

		public VersionedApiMiddleware(OwinMiddleware next, VersionedApiOptionsBuilder options)
			: base(next)
		{
			defaultVersion = options.DefaultVersion;
			configuredVersions = options.ConfiguredVersions
				.OrderByDescending(x => x.Key)
				.ToDictionary(v => v.Key, x => MapVersion(x.Value));
		}

		private Func<IDictionary<string, object>, Task> MapVersion(IAppBuilder builder)
		{
			// Appended after the caller's branch middleware, so a branch that calls its next
			// continues in this middleware's Next with the original context, not the copied
			// environment; the fallback covers a missing key.
			Task UseNext(IOwinContext context, Func<Task> next)
			{
				var current = context.Get<IOwinContext>(OriginalOwinContext) ?? context;

				return Next.Invoke(current);
			}

			return builder
				.Use(UseNext)
				.Build(typeof(Func<IDictionary<string, object>, Task>)) as Func<IDictionary<string, object>, Task>;
		}

		public override async Task Invoke(IOwinContext context)
		{
			var desiredVersionOption = GetVersionOrDefault(context);

			var (version, middleware) = GetHighestMatchedVersion(context, desiredVersionOption);
			// No configured version is as low as the one asked for: this API does not answer it.
			if (middleware == null)
			{
				await Next.Invoke(context);
				return;
			}
			// A copy, so the version keys never appear in the original environment; values such as
			// the response stream are the same objects in both, so the branch's writes reach the
			// real response.
			var owinContext = new Dictionary<string, object>(context.Environment, StringComparer.Ordinal)
			{
				[RequestedVersionKey] = desiredVersionOption,
				[MatchedVersionKey] = version,
				[OriginalOwinContext] = context,
			};

			await middleware(owinContext);
		}

		private (Version highestVersion, Func<IDictionary<string, object>, Task> versionMiddleware) GetHighestMatchedVersion(
			IOwinContext context, Version desiredVersion)
		{
			// With 1.0 and 2.0 configured, a request for 1.5 gets 1.0, 3.0 gets 2.0, and 0.9 gets
			// none. Version compares part by part with missing parts lowest, so 2.0 is below 2.0.0
			// and a request for 2.0.0 still matches 2.0.
			var highestVersion = configuredVersions.Keys
				.OrderByDescending(v => v)
				.FirstOrDefault(v => v <= desiredVersion);

			return (highestVersion, highestVersion == null ? null : configuredVersions[highestVersion]);
		}

		private Version GetVersionOrDefault(IOwinContext context)
			=> GetVersion(context).GetOrElse(defaultVersion);

		private static Option<Version> GetVersion(IOwinContext context)
		{
			// Query values are tried before header values, and the first that parses wins;
			// Version.TryParse needs at least a major and a minor part, so version=2 is skipped
			// and, if nothing else parses, the default is used.
			var queryStringVersions = context.Request.Query.GetValues("version") ?? Enumerable.Empty<string>();
			var headerVersions = context.Request.Headers.GetValues("version") ?? Enumerable.Empty<string>();

			foreach (var desiredVersionStr in queryStringVersions.Concat(headerVersions))
			{
				if (Version.TryParse(desiredVersionStr, out var desiredVersion))
				{
					return desiredVersion;
				}
			}

			return (Version)null;
		}
	}
}
