// Stand-in for the ERP server's SOAP services, for tests and the example: not part of the XmlCommunicator library.
// It handles the XML messages of ProcessXml against records kept in memory. It keeps no stored filters:
// a FILTER with a FILTERID is taken for its FOLDERID alone.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace ErpServer
{
    /// <summary>
    /// The messages of ProcessXml and the records they act on.
    /// </summary>
    public class Messages
    {
        private readonly XmlDocument _Store = new XmlDocument();
        private readonly SortedDictionary<int, XmlElement> _Records = new SortedDictionary<int, XmlElement>();
        private int _NextSubjectId = 1;
        private int _NextEntryId = 1;
        private int _NextAuditlogId = 1;

        private class Failure : Exception
        {
            public readonly IEnumerable<string> SubjectIds;

            public Failure(string message, IEnumerable<string> subjectIds) : base(message)
            {
                SubjectIds = subjectIds ?? new string[0];
            }
        }

        /// <summary>
        /// Answers one message: its name followed by RESULT, with STATE, RESULTEDRECORDS and, on failure, a DETAIL.
        /// </summary>
        public string Process(string inputXml)
        {
            XmlDocument input = new XmlDocument();
            input.LoadXml(inputXml);
            XmlElement message = input.DocumentElement;
            XmlDocument answer = new XmlDocument();
            XmlElement root = answer.CreateElement(message.Name + "RESULT");
            answer.AppendChild(root);
            root.SetAttribute("STATE", "SUCCESS");
            XmlElement resulted = Add(root, "RESULTEDRECORDS");
            try
            {
                switch (message.Name)
                {
                    case "INSERTUPDATE": InsertUpdate(message, resulted); break;
                    case "DELETE": Delete(message, resulted); break;
                    case "RETRIEVE": Retrieve(message, resulted); break;
                    case "NEW": New(message, resulted); break;
                    case "QUERYSELECT": QuerySelect(message, resulted); break;
                    case "PRINT": Print(message, resulted); break;
                    case "RUN": Run(message, resulted); break;
                    case "SEARCH": Search(message, resulted); break;
                    default: throw new Failure("Unknown message " + message.Name, null);
                }
            }
            catch (Failure failure)
            {
                root.SetAttribute("STATE", "FAIL");
                resulted.RemoveAll();
                XmlElement detail = Add(root, "DETAIL");
                detail.SetAttribute("LEVEL", "APPLICATION");
                detail.SetAttribute("errorMessage", failure.Message);
                Add(detail, "TEXT").InnerText = failure.Message;
                foreach (string subjectId in failure.SubjectIds)
                {
                    Add(detail, "RECORD").SetAttribute("SUBJECTID", subjectId);
                }
            }
            return answer.OuterXml;
        }

        private void InsertUpdate(XmlElement message, XmlElement resulted)
        {
            foreach (XmlElement record in message.SelectNodes("RECORD"))
            {
                int classId;
                if (!int.TryParse(record.GetAttribute("CLASSID"), out classId) || classId <= 0)
                    throw new Failure("RECORD without CLASSID", null);
                XmlElement stored = Stored(record);
                if (stored == null)
                {
                    stored = _Store.CreateElement("RECORD");
                    foreach (XmlAttribute attribute in record.Attributes)
                    {
                        stored.SetAttribute(attribute.Name, attribute.Value);
                    }
                    stored.SetAttribute("SUBJECTID", _NextSubjectId.ToString());
                    _Records[_NextSubjectId++] = stored;
                }
                Update(stored, record);
                Resulted(resulted, stored);
            }
        }

        private void Update(XmlElement stored, XmlElement record)
        {
            foreach (XmlElement attribute in record.SelectNodes("ATTRIBUTE"))
            {
                string name = attribute.GetAttribute("name");
                XmlElement target = Attribute(stored, name) ?? (XmlElement)stored.AppendChild(_Store.CreateElement("ATTRIBUTE"));
                target.SetAttribute("name", name);
                target.InnerText = attribute.InnerText;
            }
            foreach (XmlElement relation in record.SelectNodes("RELATION"))
            {
                XmlElement target = stored.SelectNodes("RELATION").Cast<XmlElement>().FirstOrDefault(r =>
                    r.GetAttribute("RELID") == relation.GetAttribute("RELID") && r.GetAttribute("RELNAME") == relation.GetAttribute("RELNAME"));
                if (target == null)
                {
                    target = (XmlElement)stored.AppendChild(_Store.ImportNode(relation, false));
                    target.RemoveAttribute("action");
                }
                string action = relation.GetAttribute("action");
                if (action == "" || action == "replace")
                    Remove(target, "RECORD");
                foreach (XmlElement related in relation.SelectNodes("RECORD"))
                {
                    Remove(target, "RECORD[@SUBJECTID='" + related.GetAttribute("SUBJECTID") + "']");
                    if (action != "remove")
                        target.AppendChild(_Store.ImportNode(related, true));
                }
            }
            foreach (XmlElement slaves in record.SelectNodes("SLAVES"))
            {
                XmlElement target = (XmlElement)stored.SelectSingleNode("SLAVES") ?? (XmlElement)stored.AppendChild(_Store.CreateElement("SLAVES"));
                string action = slaves.GetAttribute("action");
                if (action == "" || action == "replace" || action == "synchronize")
                    Remove(target, "SLAVE");
                foreach (XmlElement slave in slaves.SelectNodes("SLAVE"))
                {
                    XmlNode old = slave.HasAttribute("ENTRYID") && action != "insert"
                        ? target.SelectSingleNode("SLAVE[@ENTRYID='" + slave.GetAttribute("ENTRYID") + "']") : null;
                    if (action == "delete")
                    {
                        if (old != null)
                            target.RemoveChild(old);
                        continue;
                    }
                    XmlElement row = (XmlElement)_Store.ImportNode(slave, true);
                    if (old != null)
                    {
                        target.ReplaceChild(row, old);
                    }
                    else
                    {
                        row.SetAttribute("ENTRYID", (_NextEntryId++).ToString());
                        target.AppendChild(row);
                    }
                }
            }
        }

        private void Delete(XmlElement message, XmlElement resulted)
        {
            List<string> missing = new List<string>();
            foreach (XmlElement record in Targets(message, "RECORD"))
            {
                XmlElement stored = Stored(record);
                if (stored == null)
                {
                    missing.Add(record.GetAttribute("SUBJECTID"));
                    continue;
                }
                _Records.Remove(int.Parse(stored.GetAttribute("SUBJECTID")));
                Resulted(resulted, stored);
            }
            if (missing.Count > 0)
                throw new Failure("Record does not exist", missing);
        }

        private void Retrieve(XmlElement message, XmlElement resulted)
        {
            XmlElement record = (XmlElement)message.SelectSingleNode("RECORD");
            XmlElement stored = Stored(record);
            if (stored == null || stored.GetAttribute("CLASSID") != record.GetAttribute("CLASSID"))
                throw new Failure("Record does not exist", new string[] { record.GetAttribute("SUBJECTID") });
            resulted.ParentNode.InsertBefore(resulted.OwnerDocument.ImportNode(stored, true), resulted);
            Resulted(resulted, stored);
        }

        private void New(XmlElement message, XmlElement resulted)
        {
            XmlElement record = resulted.OwnerDocument.CreateElement("RECORD");
            resulted.ParentNode.InsertBefore(record, resulted);
            record.SetAttribute("CLASSID", message.GetAttribute("CLASSID"));
            record.SetAttribute("FOLDERID", message.GetAttribute("FOLDERID"));
            foreach (string name in AttributeNames(message.GetAttribute("CLASSID")))
            {
                Add(record, "ATTRIBUTE").SetAttribute("name", name);
            }
        }

        private void QuerySelect(XmlElement message, XmlElement resulted)
        {
            string classId = message.GetAttribute("CLASSID");
            List<string> known = AttributeNames(classId);
            string select = message.GetAttribute("SELECT").Trim();
            List<string> columns = select == "*" ? known : select.Split(',').Select(c => c.Trim()).ToList();
            foreach (string column in columns.Where(c => !known.Contains(c)))
            {
                throw new Failure("Unknown attribute " + column + " in class " + classId, null);
            }
            string type = message.GetAttribute("RESULTTYPE");
            DataTable table = new DataTable("Table1");
            table.Columns.Add("SUBJECTID", typeof(int));
            foreach (string column in columns)
            {
                table.Columns.Add(column, typeof(string));
            }
            foreach (XmlElement stored in Within(classId, ""))
            {
                XmlElement record = Resulted(resulted, stored);
                DataRow row = table.Rows.Add(int.Parse(stored.GetAttribute("SUBJECTID")));
                foreach (string column in columns)
                {
                    XmlElement attribute = Attribute(stored, column);
                    row[column] = attribute == null ? "" : attribute.InnerText;
                    if (type == "RECORDS")
                        Add(record, "ATTRIBUTE", (string)row[column]).SetAttribute("name", column);
                }
            }
            if (type == "DATASET" || type == "ADORECORDSET")
            {
                DataSet set = new DataSet();
                set.Tables.Add(table);
                StringWriter writer = new StringWriter();
                set.WriteXml(writer, XmlWriteMode.WriteSchema);
                XmlDocument data = new XmlDocument();
                data.LoadXml(writer.ToString());
                resulted.ParentNode.AppendChild(resulted.OwnerDocument.ImportNode(data.DocumentElement, true));
            }
        }

        private void Print(XmlElement message, XmlElement resulted)
        {
            string report = message.GetAttribute("reportId");
            if (report == "" || report == "0")
                throw new Failure("No report template given", null);
            XmlElement auditlog = Add((XmlElement)resulted.ParentNode, "auditlog");
            auditlog.SetAttribute("id", (_NextAuditlogId++).ToString());
            auditlog.SetAttribute("state", "success");
            string target = message.GetAttribute("target") == "file" ? "file" : message.GetAttribute("printerName");
            foreach (XmlElement record in Targets(message, "RECORDS/RECORD"))
            {
                XmlElement stored = Stored(record);
                XmlElement entry = Add(auditlog, "entry");
                entry.SetAttribute("level", "application");
                entry.SetAttribute("severity", stored == null ? "warning" : "info");
                if (stored == null)
                {
                    auditlog.SetAttribute("state", "successWithWarning");
                    Add(entry, "text", "Record " + record.GetAttribute("SUBJECTID") + " does not exist");
                    continue;
                }
                Add(entry, "text", string.Format("Record {0} printed with report {1} to {2}, copies {3}",
                    stored.GetAttribute("SUBJECTID"), report, target, message.GetAttribute("copies")));
                Resulted(resulted, stored);
            }
        }

        private void Run(XmlElement message, XmlElement resulted)
        {
            if (!message.HasAttribute("FUNCTIONID") && !message.HasAttribute("FUNCTIONNAME"))
                throw new Failure("No function given", null);
            foreach (XmlElement record in Targets(message, "RECORD"))
            {
                Resulted(resulted, record);
            }
            XmlElement stores = Add(Add((XmlElement)resulted.ParentNode, "OUTPUTPARAMS"), "Datastores");
            XmlElement userData = (XmlElement)message.SelectSingleNode("USERDATA/Datastores/Datastore");
            if (userData != null)
            {
                XmlElement store = (XmlElement)stores.AppendChild(stores.OwnerDocument.ImportNode(userData, true));
                store.SetAttribute("TableName", userData.GetAttribute("TableName") + "#" + userData.SelectNodes("DataRows/DataRow").Count);
                return;
            }
            XmlElement output = Add(stores, "Datastore");
            output.SetAttribute("TableName", "PARAMS#1");
            XmlElement columns = Add(Add(output, "Definition"), "Columns");
            XmlElement row = Add(Add(output, "DataRows"), "DataRow");
            foreach (XmlAttribute parameter in message.Attributes)
            {
                if (parameter.Name == "CLASSID" || parameter.Name == "FOLDERID" || parameter.Name == "FUNCTIONID" || parameter.Name == "FUNCTIONNAME")
                    continue;
                XmlElement column = Add(columns, "Column");
                column.SetAttribute("Name", parameter.Name);
                column.SetAttribute("DataType", "string");
                Add(row, parameter.Name, parameter.Value);
            }
        }

        private void Search(XmlElement message, XmlElement resulted)
        {
            XmlElement filter = (XmlElement)message.SelectSingleNode("FILTER[not(definition)]");
            IEnumerable<XmlElement> found = Within(message.GetAttribute("CLASSID"), filter == null ? "" : filter.GetAttribute("FOLDERID"));
            foreach (XmlElement column in message.SelectNodes("rowFilter/column"))
            {
                string name = column.GetAttribute("name");
                XmlElement condition = (XmlElement)column.SelectSingleNode("*");
                found = found.Where(r => Meets(Value(r, name), condition.GetAttribute("operator"), condition.SelectSingleNode("valueToCompare|value").InnerText));
            }
            if (message.SelectSingleNode("FILTER[definition]") != null)
            {
                List<XmlElement> selected = AdHoc(message).ToList();
                found = found.Where(r => selected.Contains(r));
            }
            IComparer<string> comparer = Comparer<string>.Create(Compare);
            IOrderedEnumerable<XmlElement> sorted = found.OrderBy(r => 0);
            foreach (XmlElement column in message.SelectNodes("sortOrder/sortColumns/sortColumn"))
            {
                string name = column.HasAttribute("columnIndex")
                    ? AttributeNames(message.GetAttribute("CLASSID"))[int.Parse(column.GetAttribute("columnIndex"))] : column.GetAttribute("columnName");
                sorted = column.GetAttribute("direction") == "desc"
                    ? sorted.ThenByDescending(r => Value(r, name), comparer) : sorted.ThenBy(r => Value(r, name), comparer);
            }
            foreach (XmlElement record in sorted.ToList())
            {
                Resulted(resulted, record);
            }
        }

        /// <summary>
        /// The message's records at path and, with an ad-hoc FILTER, the stored records that it selects.
        /// </summary>
        private List<XmlElement> Targets(XmlElement message, string path)
        {
            List<XmlElement> targets = message.SelectNodes(path).Cast<XmlElement>().ToList();
            foreach (XmlElement stored in AdHoc(message))
            {
                if (!targets.Any(t => t.GetAttribute("SUBJECTID") == stored.GetAttribute("SUBJECTID")))
                    targets.Add(stored);
            }
            return targets;
        }

        private IEnumerable<XmlElement> AdHoc(XmlElement message)
        {
            XmlElement filter = (XmlElement)message.SelectSingleNode("FILTER[definition]");
            if (filter == null)
                return new XmlElement[0];
            XmlElement definition = filter["definition"];
            List<XmlElement> items = definition.SelectNodes("items/item[attribute]").Cast<XmlElement>().ToList();
            return Within(definition.GetAttribute("classId"), filter.GetAttribute("FOLDERID")).Where(r => items.All(item => Meets(r, item)));
        }

        private static bool Meets(XmlElement record, XmlElement item)
        {
            XmlElement attribute = Attribute(record, item["attribute"].GetAttribute("name"));
            string value = attribute == null ? "" : attribute.InnerText;
            XmlElement condition = (XmlElement)item.SelectSingleNode("compareCondition|rangeCondition|requiredFieldCondition");
            if (condition == null)
                return true;
            string op = condition.GetAttribute("operator");
            switch (condition.Name)
            {
                case "rangeCondition":
                    return Compare(value, condition["minValue"].InnerText) >= 0 && Compare(value, condition["maxValue"].InnerText) <= 0;
                case "requiredFieldCondition":
                    return (op == "Null") == (value == "");
                default:
                    return Meets(value, op, condition["valueToCompare"].InnerText);
            }
        }

        private static bool Meets(string value, string op, string operand)
        {
            switch (op.ToLowerInvariant())
            {
                case "equal": return Compare(value, operand) == 0;
                case "notequal": return Compare(value, operand) != 0;
                case "lessthan": return Compare(value, operand) < 0;
                case "lessthanorequal": return Compare(value, operand) <= 0;
                case "greaterthan": return Compare(value, operand) > 0;
                case "greaterthanorequal": return Compare(value, operand) >= 0;
                case "contains": return value.IndexOf(operand, StringComparison.OrdinalIgnoreCase) >= 0;
                case "doesnotcontain": return value.IndexOf(operand, StringComparison.OrdinalIgnoreCase) < 0;
                case "startswith": return value.StartsWith(operand, StringComparison.OrdinalIgnoreCase);
                case "doesnotstartwith": return !value.StartsWith(operand, StringComparison.OrdinalIgnoreCase);
                default: throw new Failure("Unknown operator " + op, null);
            }
        }

        /// <summary>
        /// Compares as numbers when both parse as numbers in the invariant culture, else as text, ordinal, ignoring case.
        /// </summary>
        private static int Compare(string a, string b)
        {
            decimal x, y;
            if (decimal.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                && decimal.TryParse(b, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                return x.CompareTo(y);
            return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Stored records of the class (any class when empty), within the folder when it is above 0.
        /// </summary>
        private IEnumerable<XmlElement> Within(string classId, string folderId)
        {
            int folder;
            int.TryParse(folderId, out folder);
            return _Records.Values.Where(r => (classId == "" || r.GetAttribute("CLASSID") == classId)
                && (folder <= 0 || r.GetAttribute("FOLDERID") == folderId));
        }

        private List<string> AttributeNames(string classId)
        {
            return Within(classId, "").SelectMany(r => r.SelectNodes("ATTRIBUTE").Cast<XmlElement>())
                .Select(a => a.GetAttribute("name")).Distinct().ToList();
        }

        private XmlElement Stored(XmlElement record)
        {
            int subjectId;
            XmlElement stored;
            int.TryParse(record.GetAttribute("SUBJECTID"), out subjectId);
            return _Records.TryGetValue(subjectId, out stored) ? stored : null;
        }

        /// <summary>
        /// The value of a column: the ATTRIBUTE of that name, else the RECORD's own attribute (SUBJECTID, FOLDERID, ...).
        /// </summary>
        private static string Value(XmlElement record, string name)
        {
            XmlElement attribute = Attribute(record, name);
            return attribute != null ? attribute.InnerText : record.GetAttribute(name);
        }

        private static XmlElement Attribute(XmlElement record, string name)
        {
            return record.SelectNodes("ATTRIBUTE").Cast<XmlElement>().FirstOrDefault(a => a.GetAttribute("name") == name);
        }

        private static XmlElement Resulted(XmlElement resulted, XmlElement record)
        {
            XmlElement added = Add(resulted, "RECORD");
            added.SetAttribute("CLASSID", record.GetAttribute("CLASSID"));
            added.SetAttribute("SUBJECTID", record.GetAttribute("SUBJECTID"));
            return added;
        }

        private static void Remove(XmlElement parent, string path)
        {
            foreach (XmlNode node in parent.SelectNodes(path).Cast<XmlNode>().ToList())
            {
                parent.RemoveChild(node);
            }
        }

        private static XmlElement Add(XmlElement parent, string name, string text = null)
        {
            XmlElement element = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(name));
            if (text != null)
                element.InnerText = text;
            return element;
        }
    }
}
