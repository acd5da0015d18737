/*
 * One message in an inbox thread: its text, attached files, the user who wrote it and its creation
 * time.
 */
using System;
using System.Collections.Generic;

namespace RalneLin.Models.Common
{
    public class InboxInteraction
    {
        public int Id { get; set; }

        public string Text { get; set; }

        public IEnumerable<FileModel> Files { get; set; }

        public InboxUser User { get; set; }

        public DateTime CreatedAt { get; set; }
    }
}
