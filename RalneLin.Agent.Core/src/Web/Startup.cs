/*
 * Builds the local HTTP server's OWIN pipeline in order: shared middlewares, path branches,
 * versioned next endpoints, then static files from the public folder as the last fallback. A stage
 * that answers a request ends it there.
 */
using System;
using FSA;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Owin.StaticFiles;
using Owin;
using RalneLin.Agent.Core.Infrastructure;
using RalneLin.Agent.Core.Web.FileSystems;
using RalneLin.Agent.Core.Web.Middlewares;

namespace RalneLin.Agent.Core.Web
{
    /// <summary>
    /// The local HTTP server's pipeline. DependencyInjectionMiddleware comes first, because every
    /// later middleware reads the request scope that it sets.
    /// </summary>
    public class Startup
    {
        public void Configuration(IAppBuilder app, ApplicationDirectories applicationDirectories)
        {
            app.Use<DependencyInjectionMiddleware>();
            app.Use<SetCultureMiddleware>();
            app.Use<CrossDomainMiddleware>();
            app.Use<PingMiddleware>();
            app.Use<SendLogsMiddleware>();
            // Map strips the matched prefix for its branch, and matching requests do not continue
            // to the later stages.
            app.Map("/oem", branch => branch.Use<OEMMiddleware>());
            app.Map("/confirm", branch => branch.Use<Middlewares.V2.ConfirmPrintMiddleware>());
            app.Map("/html", branch => branch.Use<HtmlMiddleware>());
            app.UseVersionedApi(options => options
                .AddVersion(new Version(1, 0), v1 => v1.Use<Middlewares.V1.NextMiddleware>())
                .AddVersion(new Version(2, 0), v2 => v2.Use<Middlewares.V2.NextMiddleware>()));

            // IoC.Services must already be built by EnsureInitialized, since it is read directly
            // here.
            var publicFiles = IoC.Services.GetRequiredService<IFileSystem>()
                .GetDirectory(applicationDirectories.GetPublicFilesDir().FullName);
            app.UseStaticFiles(new StaticFileOptions { FileSystem = new FSAFileSystem(publicFiles) });
        }
    }
}
