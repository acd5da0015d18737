/*
 * Defines the payloads the local agent API returns for a duration slot and how they are written as
 * XML. AgentApiResult wraps any XML-serializable result together with the API version. ItemV1 and
 * ItemV2 describe the item to show; ItemV2 uses the ItemTypeV2 enum and leaves out empty optional
 * fields.
 */
using Microsoft.Owin;
using RalneLin.Models.Displays;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Xml.Linq;
using RalneLin.Agent.Core.Services;
using RalneLin.Agent.Core.Globalization;
using Newtonsoft.Json;
using RalneLin.Models.Common;

namespace RalneLin.Agent.Core.ViewModels
{
    public enum ItemTypeV2
    {
        Blank,
        Html,
        File,
        Advertisement,
        Placeholder
    }

    /// <summary>
    /// The constraint lets Result write its own elements, which are nested under a Result element
    /// next to Version.
    /// </summary>
    public class AgentApiResult<T> : IXmlSerializable where T : IXmlSerializable
    {
        public AgentApiResult()
        {

        }

        public AgentApiResult(string version, T result)
        {
            Version = version;
            Result = result;
        }

        public string Version { get; set; }
        public T Result { get; set; }

        public IEnumerable<XElement> ToXml()
        {
            yield return new XElement("Version", Version);

            yield return new XElement("Result", Result.ToXml());
        }
    }

    public class ItemV1 : IXmlSerializable
    {
        /// <summary>
        /// Holds the id as text in "N" format, 32 hex digits with no hyphens. It is left out of
        /// JSON, where only PrintId appears, but both forms are written to XML.
        /// </summary>
        [JsonIgnore]
        public string printId { get; set; }

        public Guid PrintId { 
            // Parses the stored text on every read, so reading it before an id is set throws.
            get => Guid.Parse(printId);
            set => printId = value.ToString("N"); 
        }
        public string Type { get; set; }
        public string Source { get; set; }

        public string Url { get; set; }
        
        public string ConfirmUrl { get; set; }

        public long Duration { get; set; }

        public string Content
        {
            get => Placeholder.Content;
            // The empty setters let serializers assign these properties without error; the values
            // always come from Placeholder.
            set { }
        }

        public string Header
        {
            get => Placeholder.Header;
            set { }
        }

        public IEnumerable<XElement> ToXml()
        {
            yield return new XElement("printId", printId);
            yield return new XElement("PrintId", PrintId);
            yield return new XElement("Type", Type);
            yield return new XElement("Source", Source);
            // Url is written only when non-blank. Every other element except ConfirmUrl is always
            // written.
            if (!string.IsNullOrWhiteSpace(Url))
                yield return new XElement("Url", Url);
            yield return new XElement("Duration", Duration);
            yield return new XElement("Content", Content);
            yield return new XElement("Header", Header);
        }

        [JsonIgnore]
        public static readonly ItemV1 Blank = new ItemV1 {PrintId = Guid.Empty};
    }

    public class ItemV2 : IXmlSerializable
    {
        public Guid PrintId { get; set; }

        public string Source { get; set; }

        public short Duration { get; set; }

        public string Url { get; set; }

        public string ConfirmUrl { get; set; }

        public ItemTypeV2 ItemType { get; set; }

        public FileType? FileType { get; set; }

        public bool Watermark { get; set; }
        public IEnumerable<XElement> ToXml()
        {
            // Uses the same "N" format as ItemV1. Url, ConfirmUrl and FileType are written only
            // when set, and Watermark is never written to XML.
            yield return new XElement(nameof(PrintId), PrintId.ToString("N"));
            yield return new XElement(nameof(Source), Source);
            yield return new XElement(nameof(Duration), Duration);
            if (!string.IsNullOrWhiteSpace(Url))
                yield return new XElement(nameof(Url), Url);
            if (!string.IsNullOrWhiteSpace(ConfirmUrl))
                yield return new XElement(nameof(ConfirmUrl), ConfirmUrl);
            yield return new XElement(nameof(ItemType), ItemType);
            if (FileType != null)
                yield return new XElement(nameof(FileType), FileType);
        }
    }
}
