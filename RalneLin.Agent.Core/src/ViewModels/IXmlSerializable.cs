/*
 * Lets a type render itself as a sequence of XML elements.
 */
using System.Collections.Generic;
using System.Xml.Linq;

namespace RalneLin.Agent.Core.ViewModels
{
    public interface IXmlSerializable
    {
        IEnumerable<XElement> ToXml();
    }
}
