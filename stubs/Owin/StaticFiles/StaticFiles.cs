// Stands in for Microsoft.Owin.StaticFiles: StaticFileOptions and the middleware that
// app.UseStaticFiles adds, serving a GET for an existing file of a known type from an IFileSystem.
using Microsoft.Owin;
using Microsoft.Owin.FileSystems;
using Microsoft.Owin.StaticFiles;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Microsoft.Owin.StaticFiles
{
    public class StaticFileOptions
    {
        public IFileSystem FileSystem { get; set; }
    }

    internal sealed class StaticFileMiddleware : OwinMiddleware
    {
        /// <summary>
        /// This list is short. Microsoft.Owin's content type provider knows many more extensions,
        /// such as .txt and .svg. Files with those extensions go on to the next middleware here.
        /// </summary>
        private static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            [".jpg"] = "image/jpeg",
            [".jpeg"] = "image/jpeg",
            [".png"] = "image/png",
            [".gif"] = "image/gif",
            [".mp4"] = "video/mp4",
            [".webm"] = "video/webm",
            [".html"] = "text/html",
            [".css"] = "text/css",
            [".js"] = "application/javascript",
        };

        private readonly IFileSystem fileSystem;

        public StaticFileMiddleware(OwinMiddleware next, StaticFileOptions options) : base(next)
        {
            fileSystem = options.FileSystem ?? throw new ArgumentException("A FileSystem is required.", nameof(options));
        }

        /// <summary>
        /// Anything but a GET for an existing file with a known extension goes on to the next
        /// middleware.
        /// </summary>
        public override async Task Invoke(IOwinContext context)
        {
            var path = context.Request.Path.Value;
            // Only GET is served. Microsoft.Owin's static-file middleware also answers HEAD and
            // handles If-Modified-Since, ETag and Range requests, which this stub does not.
            if (context.Request.Method != "GET"
                || !ContentTypes.TryGetValue(Path.GetExtension(path), out var contentType)
                || !fileSystem.TryGetFileInfo(path, out var file)
                || file.IsDirectory)
            {
                await Next.Invoke(context);
                return;
            }

            using (var stream = file.CreateReadStream())
            {
                var response = context.Response;
                response.StatusCode = 200;
                response.ContentType = contentType;
                response.ContentLength = stream.CanSeek ? stream.Length : (long?)null;
                await stream.CopyToAsync(response.Body);
            }
        }
    }
}

namespace Owin
{
    public static class StaticFileExtensions
    {
        public static IAppBuilder UseStaticFiles(this IAppBuilder app, StaticFileOptions options)
            => app.Use(typeof(StaticFileMiddleware), options);
    }
}
