// Stands in for the ad network's server (which can't be had): its ads and placeholders are the
// image and video files of a content folder. A file at ads/<seconds>/<name> is an ad of that
// duration, a file at placeholders/<seconds>/<name> the placeholder of that duration (the first
// by name when there are several). Other extensions and non-numeric folders are ignored.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using RalneLin.Models.Common;

namespace RalneLinApi
{
    /// <summary>
    /// One file of the content folder. RelativePath uses '/' and is its path under /files/.
    /// </summary>
    public record ContentFile(string RelativePath, string FullPath, short Duration, FileType Type)
    {
        public string Name => Path.GetFileName(FullPath);

        public Uri GetUri(Uri server) => new Uri(server, "files/" + RelativePath);

        /// <summary>
        /// MD5 of the file's bytes in the agent's form: uppercase hex.
        /// </summary>
        public string GetChecksum()
        {
            using var stream = File.OpenRead(FullPath);
            return Convert.ToHexString(MD5.HashData(stream));
        }
    }

    public class ContentFolder
    {
        private static readonly string[] ImageExtensions = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".webp" };
        private static readonly string[] VideoExtensions = { ".mp4", ".webm", ".mkv", ".mov", ".avi", ".m4v" };

        public ContentFolder(string root)
        {
            Root = root;
        }

        public string Root { get; }

        /// <summary>
        /// The files under kind ("ads" or "placeholders"), read from disk on each call, ordered by
        /// duration then name.
        /// </summary>
        public IReadOnlyList<ContentFile> GetFiles(string kind)
        {
            var folder = new DirectoryInfo(Path.Combine(Root, kind));
            if (!folder.Exists)
            {
                return Array.Empty<ContentFile>();
            }

            return folder.EnumerateDirectories()
                .Where(d => short.TryParse(d.Name, out var seconds) && seconds > 0)
                .SelectMany(d => d.EnumerateFiles().Select(f => ToContentFile(kind, short.Parse(d.Name), f)))
                .Where(f => f != null)
                .OrderBy(f => f.Duration).ThenBy(f => f.Name, StringComparer.Ordinal)
                .ToList();
        }

        private static ContentFile ToContentFile(string kind, short duration, FileInfo file)
        {
            var extension = file.Extension.ToLowerInvariant();
            FileType type;
            if (ImageExtensions.Contains(extension))
                type = FileType.Image;
            else if (VideoExtensions.Contains(extension))
                type = FileType.Video;
            else
                return null;

            return new ContentFile($"{kind}/{duration}/{file.Name}", file.FullName, duration, type);
        }
    }
}
