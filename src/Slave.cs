using System;
using System.Collections.Generic;
using System.Xml;

namespace XmlCommunicator
{
    /// <summary>
    /// entita umožňující práci s entities
    /// </summary>
    public class Slave
    {
        private int _EntryID;
        private int _row;
        /// <summary>
        /// id entry
        /// </summary>
        public int EntryID
        {
            get { return _EntryID; }
            set { _EntryID = value; }
        }
        /// <summary>
        /// číslo rowu entry 
        /// </summary>
        public int ROW
        {
            get { return _row; }
            set { _row = value; }
        }
        /// <summary>
        /// kolekce atrubitů - v xml obecně Attribute
        /// </summary>
        public List<Attribute> Attributes
        {
            get { return _Attributes; }
        }
        /// <summary>
        /// kolekce relací - v xml obecně Relation
        /// </summary>
        public List<Relation> Relations
        {
            get { return _Relations; }
        }

        internal void WriteSlave(XmlWriter wr)
        {
            wr.WriteStartElement("SLAVE");
            if(_EntryID>0)
                wr.WriteAttributeString("ENTRYID", _EntryID.ToString());

            if(_row>0)
                wr.WriteAttributeString("ROW", _row.ToString());
            foreach(Attribute a in _Attributes)
            {
                a.WriteAttribute(wr);
            }
            foreach (Relation r in _Relations)
            {
                r.WriteRelation(wr);
            }
            wr.WriteFullEndElement();

        }
        private List<Attribute> _Attributes = new List<Attribute>();
        private List<Relation> _Relations = new List<Relation>();
    }
}
