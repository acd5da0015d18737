/*
 * Holds accusation data for one ad (title, description, owner, attached files and a byte action
 * code) and a per-type tally that pairs an AccusationType with a quantity and text.
 */
using RalneLin.Models.Common;
using System.Collections.Generic;

namespace RalneLin.Models.Ads
{
    public class AccusationsViewModel
    {
        public string AdTitle { get; set; }
        public int AdId { get; set; }
        public string AdDescription { get; set; }
        public int OwnerId { get; set; }
        public string OwnerName { get; set; }
        public List<FileModel> File { get; set; }
        public byte ActionType { get; set; }
    }

    public class TypesAccusations
    {
        public AccusationType Description { get; set; }
        public int Quantity { get; set; }
        public string Text { get; set; }
    }
}
