using System;
using RalneLin.Models.Common;

namespace RalneLin.Agent.Core.Model
{
    /// <summary>
    /// A print reserved on the server whose file is on disk, waiting to be shown for its duration.
    /// </summary>
    public class ReservedPrint
    {
        public Guid Id { get; set; }
        /// <summary>
        /// Relative to the public folder, e.g. "image/a.jpg".
        /// </summary>
        public string FileName { get; set; }
        public short Duration { get; set; }
        public FileType Type { get; set; }
        public DateTime? PrintDate { get; set; }
        public int AttemptPrint { get; set; }
        public bool Confirmed { get; set; }
    }
}
