/*
 * Request type named INSERTUPDATE that adds no attributes of its own.
 */
using System.Xml;
using XmlCommunicator.Search;

namespace XmlCommunicator
{
    public class XmlInsertUpdate : XmlRequest
    {

        /// <summary>
        /// Sets the record's Entries to the given slave items.
        /// </summary>
        public void AddSlavesToRecord(ref Record record, Slaves polozky)
        {
            record.Entries = polozky;
        }


        internal override string MessageName()
        {
            return "INSERTUPDATE";
        }

        internal override void WriteMessageAttributes(XmlWriter writer)
        {
        }
    }

}
