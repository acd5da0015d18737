/*
 * A user's named playlist with its id, owner UserId, and creation and last-change times; items
 * link back to it through PlaylistId.
 */
using Newtonsoft.Json.Linq;
using System;
using RalneLin.Models.Ads;
using System.ComponentModel.DataAnnotations;
using RalneLin.Models.Common;

namespace RalneLin.Models.Displays
{
    public class PlaylistModel
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string Name { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime LastChangedAt { get; set; }

    }
}
