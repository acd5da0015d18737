/*
 * One entry of a playlist: its own id and name, the owning PlaylistId, the Guid of its file, and
 * its creation and last-change times.
 */
using Newtonsoft.Json.Linq;
using System;
using RalneLin.Models.Ads;
using System.ComponentModel.DataAnnotations;
using RalneLin.Models.Common;

namespace RalneLin.Models.Displays
{
    public class PlaylistItemModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int PlaylistId { get; set; }
        public Guid FileId { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime LastChangedAt { get; set; }

    }
}
