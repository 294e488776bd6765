/*
 * Holds one named value and writes it as an ATTRIBUTE element, after passing the value through
 * XmlRequest.CleanInvalidXmlChars; Record and Slave call WriteAttribute for each entry in their
 * lists.
 */
using System;
using System.Xml;

namespace XmlCommunicator
{
    /// <summary>
    /// třída reprezentující element attribute a jeho parametry
    /// </summary>
    public class Attribute
    {
        public string Name;
        public string Value;
        public bool TriggerItemChangeEvents = false;
        public Attribute(string name, string value, bool triggerItemChangeEvents)
        {
            this.Name = name;
            this.Value = value;
            this.TriggerItemChangeEvents = triggerItemChangeEvents;
        }

        internal void WriteAttribute(System.Xml.XmlWriter r)
        {
            r.WriteStartElement("ATTRIBUTE");
            r.WriteAttributeString("name", this.Name);
            if (this.TriggerItemChangeEvents)
                r.WriteAttributeString("triggerItemChangeEvents", "true");
            r.WriteString(XmlRequest.CleanInvalidXmlChars(Value));
                  
            // The full end tag is forced, so an empty value still gives an open and close tag
            // pair.
            r.WriteFullEndElement();
        }
    }

}
