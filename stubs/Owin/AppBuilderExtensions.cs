// Stands in for the extension methods on IAppBuilder from Owin and Microsoft.Owin: Use<T>(args) and
// Map(path, branch).
using Microsoft.Owin;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Owin
{
    public static class AppBuilderExtensions
    {
        public static IAppBuilder Use<T>(this IAppBuilder app, params object[] args)
            => app.Use(typeof(T), args);

        /// <summary>
        /// Requests whose path starts with <paramref name="pathMatch"/> go to the branch, which sees
        /// the rest of the path in Request.Path and the matched part added to Request.PathBase.
        /// </summary>
        public static IAppBuilder Map(this IAppBuilder app, string pathMatch, Action<IAppBuilder> configuration)
        {
            var branch = app.New();
            configuration(branch);
            var branchApp = (Func<IDictionary<string, object>, Task>)branch.Build(typeof(Func<IDictionary<string, object>, Task>));
            return app.Use(typeof(MapMiddleware), new PathString(pathMatch), branchApp);
        }

        private sealed class MapMiddleware : OwinMiddleware
        {
            private readonly PathString _pathMatch;
            private readonly Func<IDictionary<string, object>, Task> _branch;

            public MapMiddleware(OwinMiddleware next, PathString pathMatch, Func<IDictionary<string, object>, Task> branch) : base(next)
            {
                _pathMatch = pathMatch;
                _branch = branch;
            }

            public override async Task Invoke(IOwinContext context)
            {
                var request = context.Request;
                if (!request.Path.StartsWithSegments(_pathMatch))
                {
                    await Next.Invoke(context);
                    return;
                }

                var path = request.Path;
                var pathBase = request.PathBase;
                request.PathBase = new PathString(pathBase.Value + _pathMatch.Value);
                request.Path = new PathString(path.Value.Substring(_pathMatch.Value.Length));
                try
                {
                    await _branch(context.Environment);
                }
                finally
                {
                    request.PathBase = pathBase;
                    request.Path = path;
                }
            }
        }
    }
}
