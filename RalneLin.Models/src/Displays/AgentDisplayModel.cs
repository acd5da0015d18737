using Newtonsoft.Json.Linq;
using RalneLin.Models.Ads;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using RalneLin.Models.Common;
using RalneLin.Models.Apps;
using RalneLin.Models.Placeholders;

namespace RalneLin.Models.Displays
{
    /// <summary>
    /// This Class contain all fields to run a Ping and on IdentifyAsync when a device is connect to RalneLin Agent
    /// </summary>
    public class AgentDisplayModel : AgentDisplayConfiguration
    {
        /// <summary>
        /// Identity and configuration sent to a screen agent on ping and identify. Base
        /// configuration fields come from AgentDisplayConfiguration.
        /// </summary>
        public int DisplayId { get; set; }
        /// <summary>
        /// This name is from Display in RalneLin Agent, Can be renamed for Users
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// This Property is used to request endpoints for Placeholders, Urls and SendPingAgent
        /// </summary>
        public string TokenApp { get; set; }
        /// <summary>
        /// This name is from Display on RalneLin Network (is SSP)
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// This is occur when DisplayName is a MongoId, the real name is sended on this property
        /// </summary>
        public string DisplayNameRaw { get; set; }
        
        public string Company { get; set; }
    
        public string Language { get; set; }

        /// <summary>
        /// One placeholder per key. Dictionary keys are unique, so each short value maps to at most
        /// one placeholder.
        /// </summary>
        public Dictionary<short /* Duração */, PlaceholderViewModel> Placeholders { get; set; }

        public string DeviceToken { get; set; }

        public string AgentConfiguration { get; set; }
        public AppModel App { get; set; }
    }
}
