/*
 * Common header of an inbox entry: id, type, title and last change time.
 */
using System;

namespace RalneLin.Models.Common
{
    public class InboxModel
    {
        public int Id { get; set; }

        public InboxType Type { get; set; }

        public string Title { get; set; }

        public DateTime LastChangedDate { get; set; }
    }
}
