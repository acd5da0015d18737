/*
 * Describes a stored file by id, name, type and path category, and derives its location as
 * files/{lowercased Path name}/{FileName}, both as a string and as a relative-or-absolute Uri.
 */
using System;

namespace RalneLin.Models.Common
{
    public class FileBase
    {
        /// <summary>
        /// Record identifier.
        /// </summary>
        public Guid? Id { get; set; }

        public string FileName { get; set; }

        public FileType? Type { get; set; }

        public FilePath? Path { get; set; }

        public string FullPath => $"files/{Path.ToString().ToLowerInvariant()}/{this.FileName}";

        public Uri Uri
        {
            get
            {
                // Without a FileName there is nothing to point at, so Uri returns null here.
                if (FileName == null)
                {
                    return null;
                }

                return new Uri($"files/{Path.ToString().ToLowerInvariant()}/{this.FileName}", UriKind.RelativeOrAbsolute);
            }

            // The setter discards any value, so Uri is always rebuilt from Path and FileName on
            // read.
            set
            {
                // We don't set it
            }
        }
    }
}
