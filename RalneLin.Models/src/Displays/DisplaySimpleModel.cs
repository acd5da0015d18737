/*
 * Minimal display summary: id, orientation as text, optional proportion id and its advertisement
 * windows.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace RalneLin.Models.Displays
{
    public class DisplaySimpleModel
    {
        public int Id { get; set; }

        public string Orientation { get; set; }

        public int? Proportion { get; set; }

        public IEnumerable<AdvertisementWindowViewModel> Windows { get; set; }
    }
}
