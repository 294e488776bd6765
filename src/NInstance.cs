/*
 * Fills a record from a server reply: the first RECORD under the root gives its numbers and
 * optional CLASSNAME, NAME, REFERENCE and keyAttributes. Its ATTRIBUTE and RELATION children then
 * become Attributes and Relations. When the reply has no RECORD, it is read as an XmlResult and
 * its failure texts are thrown as UnsuccessfulXmlDataException. Filling appends to Attributes and
 * Relations without clearing them, so a second call adds to the earlier content.
 */
using System;
using System.Xml;

namespace XmlCommunicator
{
    /// <summary>
    /// Záznam načtený z odpovědi serveru na zprávu RETRIEVE nebo NEW.
    /// </summary>
    public class NInstance : Record
    {
        /// <summary>
        /// Naplní záznam z prvního elementu RECORD odpovědi.
        /// </summary>
        /// <param name="xml">odpověď serveru</param>
        /// <exception cref="XmlCommunicator.UnsuccessfulXmlDataException">Odpověď neobsahuje žádný záznam.</exception>
        public void FillInstance(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // Only a RECORD directly under the root counts, and SelectSingleNode takes the first
            // of several.
            XmlElement record = doc.DocumentElement.SelectSingleNode("RECORD") as XmlElement;
            if (record == null)
            {
                XmlResult res = new XmlResult(doc.DocumentElement);
                // If either application text is non-empty, both application fields are used even
                // when one is empty; otherwise both system fields are used.
                bool app = res.IsNotEmpty(res.FailTextApp) || res.IsNotEmpty(res.FailTextAppDetail);
                throw new XmlCommunicator.UnsuccessfulXmlDataException(app ? res.FailTextApp : res.FailTextSys,
                    app ? res.FailTextAppDetail : res.FailTextSysDetail, null);
            }

            ReadRecord(this, record);
            if (record.HasAttribute("CLASSNAME"))
                ClassName = record.GetAttribute("CLASSNAME");
            if (record.HasAttribute("NAME"))
                NAME = record.GetAttribute("NAME");
            if (record.HasAttribute("REFERENCE"))
                REFERENCE = record.GetAttribute("REFERENCE");
            if (record.HasAttribute("keyAttributes"))
                KeyAttributes = record.GetAttribute("keyAttributes");

            // The union path returns nodes in document order, so interleaved attributes and
            // relations are added as they appear.
            foreach (XmlElement el in record.SelectNodes("ATTRIBUTE|RELATION"))
            {
                // Only the exact text true sets the flag; True or 1 leave it false.
                bool trigger = el.GetAttribute("triggerItemChangeEvents") == "true";
                if (el.Name == "ATTRIBUTE")
                {
                    Attributes.Add(new Attribute(el.GetAttribute("name"), el.InnerText, trigger));
                }
                else
                {
                    // Enum.Parse is case-sensitive and throws ArgumentException for an action
                    // RelationAction does not define; a missing action means replace.
                    RelationAction action = el.HasAttribute("action")
                        ? (RelationAction)Enum.Parse(typeof(RelationAction), el.GetAttribute("action"))
                        : RelationAction.replace;
                    // A missing RELID gives 0, and any ORIENTATION but R, missing included, gives
                    // the left side.
                    Relation relation = new Relation(el.HasAttribute("RELID") ? Convert.ToInt32(el.GetAttribute("RELID")) : 0,
                        el.GetAttribute("ORIENTATION") == "R" ? RelationSide.Right : RelationSide.Left, trigger, action);
                    relation.RelName = el.GetAttribute("RELNAME");
                    foreach (XmlElement relRecord in el.SelectNodes("RECORD"))
                    {
                        Record r = new Record();
                        // Related records get only CLASSID, FOLDERID and SUBJECTID; their children
                        // are not read.
                        ReadRecord(r, relRecord);
                        relation.Records.Add(r);
                    }
                    Relations.Add(relation);
                }
            }
        }

        /// <summary>
        /// Sets each number only when its XML attribute exists; a RECORD with just SUBJECTID="7"
        /// sets SubjectID to 7 and leaves ClassID and FolderID as they were.
        /// </summary>
        private static void ReadRecord(Record r, XmlElement el)
        {
            if (el.HasAttribute("CLASSID"))
                r.ClassID = Convert.ToInt32(el.GetAttribute("CLASSID"));
            if (el.HasAttribute("FOLDERID"))
                r.FolderID = Convert.ToInt32(el.GetAttribute("FOLDERID"));
            if (el.HasAttribute("SUBJECTID"))
                r.SubjectID = Convert.ToInt32(el.GetAttribute("SUBJECTID"));
        }
    }
}
