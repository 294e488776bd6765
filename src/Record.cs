/*
 * Models one record and serializes it as a RECORD element. Its identifying values become XML
 * attributes, and then each Attribute, each Relation and finally the Slaves collection write their
 * own child elements into the same writer. Relations hold their own Record lists, so writing can
 * recurse through related records. Records are built either empty or from a class number and a
 * subject id; Relation and XmlPrintArgs use the second form.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace XmlCommunicator
{
    /// <summary>
    /// Třída reprezentující samotný záznam.
    /// </summary>
    public class Record
    {
        private int _SubjectID;
        private int _ClassID;
        private string _ClassName;
        private string _Name;
        private string _Reference;
        /// <summary>
        /// Starts as an empty string rather than null, so KeyAttributes reads empty until it is
        /// set; WriteRecord skips it in both cases.
        /// </summary>
        private string _keyAttributes = String.Empty;

        private int _FolderID;
        private string _FolderName;

        private List<Attribute> _Attributes = new List<Attribute>();
        private List<Relation> _Relations = new List<Relation>();
        /// <summary>
        /// Created with the parameterless Slaves constructor, so the action defaults to Replace and
        /// nothing is written until entries are added.
        /// </summary>
        internal Slaves _Polozky = new Slaves();

      

        public Record()
        {
        }

        /// <summary>
        /// Sets only the class and subject id; every other field stays zero or null and is
        /// therefore left out on write.
        /// </summary>
        public Record(int classnumber, int subjectID)
        {
            _SubjectID = subjectID;
            _ClassID = classnumber;
        }




        /// <summary>
        /// id záznamu
        /// </summary>
        public int SubjectID
        {
            get { return _SubjectID; }
            set { _SubjectID = value; }
        }

        /// <summary>
        /// číslo třídy
        /// </summary>
        public int ClassID
        {
            get { return _ClassID; }
            set { _ClassID = value; }
        }

        /// <summary>
        /// název třídy
        /// </summary>
        public string ClassName
        {
            get { return _ClassName; }
            set { _ClassName = value; }
        }

        /// <summary>
        /// název záznamu
        /// </summary>
        public string NAME
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// reference záznamu
        /// </summary>
        public string REFERENCE
        {
            get { return _Reference; }
            set { _Reference = value; }
        }

        /// <summary>
        /// klíčové atributy záznamu
        /// </summary>
        public string KeyAttributes
        {
            get { return _keyAttributes; }
            set { _keyAttributes = value; }
        }

        /// <summary>
        /// id složky, ve které se záznam nachází
        /// </summary>
        public int FolderID
        {
            get { return _FolderID; }
            set { _FolderID = value; }
        }

        /// <summary>
        /// název složky, ve které se záznam nachází
        /// </summary>
        public string FolderName
        {
            get { return _FolderName; }
            set { _FolderName = value; }
        }

        /// <summary>
        /// kolekce atributů
        /// </summary>
        public List<Attribute> Attributes
        {
            get { return _Attributes; }
            set { _Attributes = value; }
        }

        /// <summary>
        /// kolekce relací daného záznamu
        /// </summary>
        public List<Relation> Relations
        {
          
            get { return _Relations; }
            set { _Relations = value; }
        }
        /// <summary>
        /// kolekce entries určená pro slaves
        /// </summary>
        internal Slaves Entries
        {
            
             get{return _Polozky;}
            set { _Polozky = value; }
        }


        /// <summary>
        /// metoda zapisující XML elementy záznamu do daného objektu XmlWriter
        /// </summary>
        /// <param name="wr">objekt daného XmlWriteru</param>
        internal virtual void WriteRecord(XmlWriter wr)
        {
            wr.WriteStartElement("RECORD");

            // Zero or negative numbers and null or empty strings are left out, so a record built
            // with new Record() and given no values writes a bare RECORD element around whatever
            // children it has.
            if (_ClassID > 0)
                wr.WriteAttributeString("CLASSID", _ClassID.ToString());
            if (!String.IsNullOrEmpty(_ClassName))
                wr.WriteAttributeString("CLASSNAME", _ClassName);
            if (_SubjectID > 0)
                wr.WriteAttributeString("SUBJECTID", _SubjectID.ToString());
            if (_FolderID > 0)
                wr.WriteAttributeString("FOLDERID", _FolderID.ToString());
            if (!String.IsNullOrEmpty(_Name))
                wr.WriteAttributeString("NAME", _Name);
            if (!String.IsNullOrEmpty(_Reference))
                wr.WriteAttributeString("REFERENCE", _Reference);
            if (!String.IsNullOrEmpty(_keyAttributes))
                wr.WriteAttributeString("keyAttributes", _keyAttributes);

            foreach (Attribute attr in _Attributes)
            {
                attr.WriteAttribute(wr);
            }
            // A relation with neither a positive id nor a name throws ArgumentException from
            // WriteRelation, and the exception propagates out of this method.
            foreach (Relation rel in _Relations)
            {
                rel.WriteRelation(wr);
            }
            //Polozky
            _Polozky.WriteSlave(wr);
            // Slaves write nothing when they have no entries, so a record with no attributes,
            // relations or slaves closes as a self-closing RECORD tag.
            wr.WriteEndElement();
        }
    }
}
