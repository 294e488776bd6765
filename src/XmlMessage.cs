/*
 * Builds a single RECORD XML string from values collected beforehand. AddAttriubute and the
 * AddRelation overloads append to two ArrayLists, and GetRecord turns their contents into an
 * XmlDocument and returns its markup. Relations that share an id are merged into one RELATION
 * element that holds one nested RECORD per addition. The lists are not cleared, so a second call
 * to GetRecord includes everything added so far.
 */
using System;
using System.Collections;
using System.Xml;

namespace XmlCommunicator
{
    /// <summary>
    /// třída pro sestavení xml zprávy ze schránky
    /// </summary>
    public class XmlMessage
    {

        #region Declarations
        /// <summary>
        /// This nested struct shadows the namespace Attribute class inside XmlMessage, so Attribute
        /// here means this value type.
        /// </summary>
        struct Attribute
        {
            public string Name;
            public string Value;
            public bool TriggerItemChangeEvents;

            public Attribute(string name, string value, bool triggerItemChangeEvents)
            {
                Name = name;
                Value = value;
                TriggerItemChangeEvents = triggerItemChangeEvents;
            }
        }
        /// <summary>
        /// Describes one related record rather than a whole relation; several of these with equal
        /// RelId end up in the same RELATION element.
        /// </summary>
        struct Relation
        {
            public int RelId;
            public string RelName;
            public string Orientation;
            public bool TriggerItemChangeEvents;
            public int ClassId;
            public int FolderId;
            public int SubjectId;
            public RelationAction Action;

            public Relation(int relId, string orientation, bool triggerItemChangeEvents, int classId, int folderId, int subjectId)
            {
                RelId = relId;
                // Every field is assigned here, so the chained constructors only need to change
                // Action or RelName.
                RelName = null;
                Orientation = orientation;
                TriggerItemChangeEvents = triggerItemChangeEvents;
                ClassId = classId;
                FolderId = folderId;
                SubjectId = subjectId;
                Action = RelationAction.replace;
            }

            public Relation(int relId, string orientation, bool triggerItemChangeEvents, int classId, int folderId, int subjectId, RelationAction action)
                : this(relId, orientation, triggerItemChangeEvents, classId, folderId, subjectId)
            {
                this.Action = action;
            }

            /// <summary>
            /// Passes 0 as the id, so GetRecord falls through to the RELNAME branch when it builds
            /// the element.
            /// </summary>
            public Relation(string relName, string orientation, bool triggerItemChangeEvents, int classId, int folderId, int subjectId)
                : this(0, orientation, triggerItemChangeEvents, classId, folderId, subjectId)
            {
                RelName = relName;
            }
        }
        /// <summary>
        /// Nested enum; member names are written verbatim as the action attribute, for example
        /// replace.
        /// </summary>
        public enum RelationAction
        {
            replace, add, remove
        }
        #endregion

        /// <summary>
        /// These hold boxed XmlMessage.Attribute and XmlMessage.Relation values; the foreach loops
        /// in GetRecord unbox them back to the struct types.
        /// </summary>
        private ArrayList Attributes = new ArrayList();
        private ArrayList Relations = new ArrayList();


        /// <summary>
        /// přidání atributu
        /// </summary>
        /// <param name="name">název atributu</param>
        /// <param name="value">hodnota atributu</param>
        /// <param name="itemChange">nastavení triggerItemChangeEvents</param>
        public void AddAttriubute(string name, string value, bool itemChange)
        {

            Attributes.Add(new XmlMessage.Attribute(name, value, itemChange));

        }
        /// <summary>
        /// přidání relace
        /// </summary>
        /// <param name="relId">číslo relace</param>
        /// <param name="orientation">orientace relace (L|R)</param>
        /// <param name="itemChange">nastavení triggerItemChangeEvents</param>
        /// <param name="classId">číslo třídy</param>
        /// <param name="folderId">číslo složky</param>
        /// <param name="recordId">číslo záznamu</param>
        public void AddRelation(int relId, string orientation, bool itemChange, int classId, int folderId, int recordId)
        {
            Relations.Add(new XmlMessage.Relation(relId, orientation, itemChange, classId, folderId, recordId));
        }
        /// <summary>
        /// přidání relace podle akce
        /// </summary>
        /// <param name="relId">číslo relace</param>
        /// <param name="orientation">orientace relace (L|R)</param>
        /// <param name="itemChange">nastavení triggerItemChangeEvents</param>
        /// <param name="classId">číslo třídy</param>
        /// <param name="folderId">číslo složky</param>
        /// <param name="recordId">číslo záznamu</param>
        /// <param name="action">typ akce add, replace, remove viz dokumentace</param>
        public void AddRelation(int relId, string orientation, bool itemChange, int classId, int folderId, int recordId, RelationAction action)
        {
            Relations.Add(new XmlMessage.Relation(relId, orientation, itemChange, classId, folderId, recordId, action));
        }
        /// <summary>
        /// přidání relace
        /// </summary>
        /// <param name="relName">název relace</param>
        /// <param name="orientation">orientace relace (L|R)</param>
        /// <param name="itemChange">nastavení triggerItemChangeEvents</param>
        /// <param name="classId">číslo třídy</param>
        /// <param name="folderId">číslo složky</param>
        /// <param name="recordId">číslo záznamu</param>
        public void AddRelation(string relName, string orientation, bool itemChange, int classId, int folderId, int recordId)
        {
            Relations.Add(new XmlMessage.Relation(relName, orientation, itemChange, classId, folderId, recordId));
        }
        /// <summary>
        /// xml message se zadaným číslem třídy a složkou 
        /// </summary>
        /// <param name="classId">číslo třídy</param>
        /// <param name="folderId">číslo složky</param>
        /// <returns>xml</returns>
        public string GetRecord(int classId, int folderId)
        {
            // Subject id 0 means that no SUBJECTID attribute is written on the outer RECORD.
            return GetRecord(classId, folderId, 0);
        }
        /// <summary>
        /// xml message se zadaným číslem třídy, číslem záznamu a složkou 
        /// </summary>
        /// <param name="classId">číslo třídy</param>
        /// <param name="folderId">číslo složky</param>
        /// <param name="subjectId">číslo záznmau</param>
        /// <returns></returns>
        public string GetRecord(int classId, int folderId, int subjectId)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement RECORD = doc.CreateElement("RECORD");

            // CLASSID and FOLDERID are always written, even when zero, whereas the nested records
            // omit zero values.
            RECORD.SetAttribute("CLASSID", classId.ToString());
            RECORD.SetAttribute("FOLDERID", folderId.ToString());
            if (subjectId > 0) RECORD.SetAttribute("SUBJECTID", subjectId.ToString());

            foreach (Relation relation in Relations)
            {
                // Looks for a RELATION already built with the same id. A relation added by name
                // has relId 0 and carries no RELID attribute, so its lookup compares an empty
                // string with "0" and finds nothing; each named relation therefore gets its own
                // element.
                XmlElement RELATION = _FindRelation(RECORD, relation.RelId);
                if (RELATION == null)
                {
                    RELATION = doc.CreateElement("RELATION");

                    if (relation.RelId > 0)
                        RELATION.SetAttribute("RELID", relation.RelId.ToString());
                    else if (!string.IsNullOrEmpty(relation.RelName))
                        RELATION.SetAttribute("RELNAME", relation.RelName);
                    else
                        throw new XmlException("Musí být zadán buď RELID, nebo RELNAME.");

                    // Orientation, trigger flag and action come from the first relation with this
                    // id, and later ones only add nested records. A null orientation makes this
                    // ToString call throw.
                    RELATION.SetAttribute("ORIENTATION", relation.Orientation.ToString());
                    RELATION.SetAttribute("triggerItemChangeEvents", relation.TriggerItemChangeEvents ? "true" : "false");
                    RELATION.SetAttribute("action", relation.Action.ToString());

                }

                // Example: AddRelation(5, "L", false, 10, 0, 7) followed by AddRelation(5, "R",
                // true, 10, 0, 8) gives one RELATION with RELID 5, ORIENTATION L and
                // triggerItemChangeEvents false. It holds two RECORD elements with SUBJECTID 7 and
                // 8, and FOLDERID is omitted because it is 0.
                XmlElement RECORD_relRecord = doc.CreateElement("RECORD");
                if (relation.ClassId != 0)
                    RECORD_relRecord.SetAttribute("CLASSID", relation.ClassId.ToString());
                if (relation.FolderId != 0)
                    RECORD_relRecord.SetAttribute("FOLDERID", relation.FolderId.ToString());
                RECORD_relRecord.SetAttribute("SUBJECTID", relation.SubjectId.ToString());
                RELATION.AppendChild(RECORD_relRecord);

                // When the element already exists, AppendChild moves it to the end of RECORD
                // instead of duplicating it, so the order of RELATION elements follows the most
                // recent addition for each id.
                RECORD.AppendChild(RELATION);
            }

            // Attributes are appended after every RELATION element, in the order they were added.
            foreach (Attribute attribute in Attributes)
            {
                XmlElement ATTRIBUTE = doc.CreateElement("ATTRIBUTE");

                ATTRIBUTE.SetAttribute("name", attribute.Name);
                // triggerItemChangeEvents is written as true or false on every attribute, and the
                // value goes in as text without the invalid-character filtering that
                // Attribute.WriteAttribute applies.
                ATTRIBUTE.SetAttribute("triggerItemChangeEvents", attribute.TriggerItemChangeEvents ? "true" : "false");
                ATTRIBUTE.InnerText = attribute.Value;

                RECORD.AppendChild(ATTRIBUTE);
            }

            doc.AppendChild(RECORD);

            // No XML declaration node is created, so the returned string starts directly with the
            // RECORD element.
            return doc.InnerXml;
        }
        private XmlElement _FindRelation(XmlElement xRECORD, int relId)
        {
            foreach (XmlElement el in xRECORD.GetElementsByTagName("RELATION"))
                if (el.GetAttribute("RELID") == relId.ToString())
                {
                    return el;
                }

            return null;
        }
    }
}
