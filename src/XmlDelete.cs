/*
 * Request type whose message name is DELETE, and which adds no attributes.
 */
using System.Xml;

namespace XmlCommunicator
{
    public class XmlDelete : XmlRequest
    {
        internal override string MessageName()
        {
            return "DELETE";
        }

        internal override void WriteMessageAttributes(XmlWriter writer)
        {

        }
    }
}
