/*
 * Describes a file whose Path is free text, with a processing status and a Uri that can be
 * assigned directly. Setting FileName also recomputes FileNameWithoutPath, so the two cannot drift
 * apart.
 */
using System;

namespace RalneLin.Models.Common
{
    public class FileBaseGeneric
    {
        /// <summary>
        /// Backing field for FileName; assign through the property so FileNameWithoutPath is
        /// updated too.
        /// </summary>
        private string _fileName;

        /// <summary>
        /// Record identifier.
        /// </summary>
        public Guid? Id { get; set; }

        /// <summary>
        /// File name without path info. <see cref="System.IO.Path.GetFileName(string)"/>.
        /// </summary>
        public string FileNameWithoutPath { get; private set; }

        public string FileName
        {
            get
            {
                return _fileName;
            }

            set
            {
                _fileName = value;
                // GetFileName keeps only the text after the last directory separator, e.g.
                // docs/a.png becomes a.png; null stays null.
                FileNameWithoutPath = System.IO.Path.GetFileName(value);
            }
        }

        public FileType? Type { get; set; }

        public string Path { get; set; }

        public FileStatus Status { get; set; }

        public Uri Uri { get; set; }

        public enum FileStatus : byte
        {
            Ready = 0,
            Processing = 1,
            Error = 2
        }
    }
}
