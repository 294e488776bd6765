/*
 * Builds each kind of request object in memory, turns it into XML with GetXML and checks the
 * resulting elements and attributes through XPath, with no server involved. Root is the shared
 * step for most of the tests: it parses the string from GetXML, and the test queries from the
 * returned root element. Two tests go the other way: they feed answer XML into
 * NInstance.FillInstance and check the fields it fills and the exception it raises on a FAIL
 * state.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Xml;
using XmlCommunicator;
using XmlCommunicator.Search;
using Xunit;

namespace XmlCommunicator.Tests
{
    /// <summary>
    /// The messages that the requests write, without a server.
    /// </summary>
    public class RequestTests
    {
        /// <summary>
        /// Parses GetXML's string into a fresh document, so malformed output fails the test with an
        /// XmlException from LoadXml before any assertion runs.
        /// </summary>
        internal static XmlElement Root(XmlRequest request)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(request.GetXML());
            return doc.DocumentElement;
        }

        [Fact]
        public void InsertUpdateWritesAttributesRelationsAndSlaves()
        {
            // A subject of 0 is expected to leave SUBJECTID off the RECORD element, as asserted
            // below, while class 5 and folder 3 are written.
            Record record = new Record(5, 0);
            record.FolderID = 3;
            record.Attributes.Add(new Attribute("Name", "Jan\u0001", true));
            // Three subject ids, one of them SqlInt32.Null, give two RECORD children of class 9,
            // because the null id writes no record; with no action given, the relation is written
            // as replace.
            record.Relations.Add(new Relation(7, RelationSide.Right, true, 9, 0, new[] { new SqlInt32(11), SqlInt32.Null, new SqlInt32(12) }));
            // RELID 0 with a RelName set makes the relation be written by RELNAME instead; its
            // false flag is expected to write no triggerItemChangeEvents attribute at all.
            Relation byName = new Relation(0, RelationSide.Left, false, RelationAction.add);
            byName.RelName = "Owner";
            byName.Records.Add(new Record(9, 13));
            record.Relations.Add(byName);
            Slaves slaves = new Slaves(SlavesAction.Update);
            Slave slave = new Slave();
            slave.EntryID = 4;
            slave.Attributes.Add(new Attribute("Qty", "2", false));
            slaves.Entries.Add(slave);
            XmlInsertUpdate request = new XmlInsertUpdate();
            // Slaves are attached before the record goes into Records, and the SLAVES element is
            // still written inside that RECORD with action update.
            request.AddSlavesToRecord(ref record, slaves);
            request.Records.Add(record);

            XmlElement rec = (XmlElement)Root(request).SelectSingleNode("/INSERTUPDATE/RECORD");
            Assert.Equal("5", rec.GetAttribute("CLASSID"));
            Assert.False(rec.HasAttribute("SUBJECTID"));
            Assert.Equal("3", rec.GetAttribute("FOLDERID"));
            XmlElement attr = (XmlElement)rec.SelectSingleNode("ATTRIBUTE");
            Assert.Equal("Jan", attr.InnerText);
            Assert.Equal("true", attr.GetAttribute("triggerItemChangeEvents"));
            XmlElement byId = (XmlElement)rec.SelectSingleNode("RELATION[@RELID='7']");
            Assert.Equal("R", byId.GetAttribute("ORIENTATION"));
            Assert.Equal("replace", byId.GetAttribute("action"));
            Assert.Equal(2, byId.SelectNodes("RECORD[@CLASSID='9']").Count);
            XmlElement named = (XmlElement)rec.SelectSingleNode("RELATION[@RELNAME='Owner']");
            Assert.Equal("add", named.GetAttribute("action"));
            Assert.Equal("L", named.GetAttribute("ORIENTATION"));
            Assert.False(named.HasAttribute("triggerItemChangeEvents"));
            XmlElement slavesEl = (XmlElement)rec.SelectSingleNode("SLAVES");
            Assert.Equal("update", slavesEl.GetAttribute("action"));
            Assert.Equal("2", slavesEl.SelectSingleNode("SLAVE[@ENTRYID='4']/ATTRIBUTE[@name='Qty']").InnerText);

            // A Slaves built without an action is expected to write no action attribute; the same
            // record is attached again and GetXML runs anew, so the first SLAVES found in document
            // order must be the one without action.
            Slaves replace = new Slaves();
            replace.Entries.Add(slave);
            request.AddSlavesToRecord(ref record, replace);
            Assert.False(((XmlElement)Root(request).SelectSingleNode("//SLAVES")).HasAttribute("action"));
        }

        [Fact]
        public void RelationWithoutIdOrNameThrows()
        {
            // Relation id 0 with no RelName leaves the relation with neither id nor name; the
            // exception is expected from GetXML, not from adding the relation.
            Record record = new Record(5, 1);
            record.Relations.Add(new Relation(0, RelationSide.Left, false));
            XmlInsertUpdate request = new XmlInsertUpdate();
            request.Records.Add(record);
            Assert.Throws<ArgumentException>(() => request.GetXML());
        }

        [Fact]
        public void DeleteWritesAdHocFilter()
        {
            // Folder 3 and class 5 become FOLDERID on FILTER and classId on its definition
            // element.
            AdHocFilter filter = new AdHocFilter(3, 5);
            filter.NewRelation(1, 9, 7, RelationSide.Right);
            // The last argument names entity 1 as the parent, written as parentId on entity 2.
            filter.NewChildRelation(2, 10, 8, RelationSide.Left, 1);
            // Each AddFilter call writes one item in call order, so items[0] to items[3] below
            // match these four calls; startsWith writes a compareCondition with one
            // valueToCompare.
            filter.AddFilterAttribute(1, 5, AHRowType.Master, "Name", AHOperator.startsWith, "Ja", null);
            // between writes a rangeCondition whose minValue and maxValue hold 1 and 10.
            filter.AddFilterAttribute(1, 5, AHRowType.Slave, "Qty", AHOperator.between, 1, 10);
            // The Null operator writes a requiredFieldCondition with no value, and class 0 leaves
            // classId off the item's attribute element.
            filter.AddFilterAttribute(1, 0, AHRowType.Master, "Note", AHOperator.Null, null, null);
            // A relation item filters by relation id 8 on the left side instead of by an attribute
            // name.
            filter.AddFilterRelation(2, 8, RelationSide.Left, AHOperator.equal, 12, null);
            XmlDelete request = new XmlDelete();
            request.AHFilter = filter;
            request.Records.Add(new Record(5, 1));

            XmlElement root = Root(request);
            Assert.Equal("DELETE", root.Name);
            Assert.Equal("1", ((XmlElement)root.SelectSingleNode("RECORD")).GetAttribute("SUBJECTID"));
            XmlElement def = (XmlElement)root.SelectSingleNode("FILTER[@FOLDERID='3']/definition[@classId='5']");
            Assert.Equal("1", ((XmlElement)def.SelectSingleNode("entities/entity[@id='2']")).GetAttribute("parentId"));
            Assert.Equal("right", ((XmlElement)def.SelectSingleNode("entities/entity[@id='1']/relation[@id='7']")).GetAttribute("side"));
            XmlNodeList items = def.SelectNodes("items/item");
            // The /../ step climbs from the matched attribute back to its item, so the sibling
            // compareCondition is checked within that same item.
            Assert.Equal("Ja", items[0].SelectSingleNode("attribute[@name='Name'][@rowType='master']/../compareCondition[@operator='startsWith']/valueToCompare").InnerText);
            Assert.Equal("slave", ((XmlElement)items[1].SelectSingleNode("attribute")).GetAttribute("rowType"));
            Assert.Equal("1", items[1].SelectSingleNode("rangeCondition[@operator='between']/minValue").InnerText);
            Assert.Equal("10", items[1].SelectSingleNode("rangeCondition/maxValue").InnerText);
            Assert.NotNull(items[2].SelectSingleNode("requiredFieldCondition[@operator='Null']"));
            Assert.False(((XmlElement)items[2].SelectSingleNode("attribute")).HasAttribute("classId"));
            Assert.Equal("12", items[3].SelectSingleNode("relation[@id='8'][@side='left']/../compareCondition[@operator='equal']/valueToCompare").InnerText);
        }

        [Fact]
        public void PrintWritesArgsAndRecords()
        {
            XmlPrintArgs args = new XmlPrintArgs();
            // A fresh XmlPrintArgs targets the printer by default.
            Assert.Equal(Print.Printer, args.PrintTo);
            args.AddRecords(5, new[] { 1, 2 });
            // Sablona, PrinterName and Copies come out as the reportId, printerName and copies
            // attributes on the root.
            args.Sablona = 40;
            args.PrinterName = "LPT";
            args.Copies = 3;
            XmlElement root = Root(new XmlPrint(args));
            Assert.Equal("5", root.GetAttribute("CLASSID"));
            Assert.Equal("40", root.GetAttribute("reportId"));
            Assert.Equal("LPT", root.GetAttribute("printerName"));
            Assert.Equal("printer", root.GetAttribute("target"));
            Assert.Equal("3", root.GetAttribute("copies"));
            Assert.Equal(2, root.SelectNodes("RECORDS/RECORD[@CLASSID='5']").Count);

            // The same args object is reused, and a new XmlPrint built after the change writes
            // target file.
            args.PrintTo = Print.File;
            Assert.Equal("file", Root(new XmlPrint(args)).GetAttribute("target"));
        }

        /// <summary>
        /// Builds a table of string, decimal and DateTime columns with one full row and one row
        /// whose Amount and When are DBNull, so the Run test can check how typed values and nulls
        /// are written.
        /// </summary>
        private static DataTable Table(string name, string value)
        {
            DataTable table = new DataTable(name);
            table.Columns.Add("Text", typeof(string));
            table.Columns.Add("Amount", typeof(decimal));
            table.Columns.Add("When", typeof(DateTime));
            table.Rows.Add(value, 1.5m, new DateTime(2026, 1, 2, 3, 4, 5));
            table.Rows.Add(value, DBNull.Value, DBNull.Value);
            return table;
        }

        [Fact]
        public void RunWritesParametersUserDataAndStoredParams()
        {
            // 12 becomes FUNCTIONID, and with an id given no FUNCTIONNAME attribute is expected.
            XMLRunArgs args = new XMLRunArgs(12, 5);
            args.FolderID = 3;
            // Subject 1 from SubjectID and subject 2 from the Record both become RECORD elements,
            // asserted below in that order.
            args.SubjectID.Add(1);
            args.Records.Add(new Record(5, 2));
            // Each Parametry entry becomes a root attribute; 2.5m is expected as 2.5, written with
            // a point.
            args.Parametry.Add("limit", 2.5m);
            args.StoredParams.Add(new Record(6, 9));
            args.UserData.Add(Table("first", "a"));
            args.UserData.Add(Table("second", "b"));
            args.UserData.Add(Table("second", "c"));
            // SelectName filters UserData by table name: with second it is expected to write two
            // datastores, the first of them named second; a name that matches no table writes only
            // the first table; null writes all three.
            args.SelectName = "second";

            XmlElement root = Root(new XmlRun(args));
            Assert.Equal("RUN", root.Name);
            Assert.Equal("12", root.GetAttribute("FUNCTIONID"));
            Assert.Equal("3", root.GetAttribute("FOLDERID"));
            Assert.False(root.HasAttribute("FUNCTIONNAME"));
            Assert.Equal("2.5", root.GetAttribute("limit"));
            XmlNodeList stores = root.SelectNodes("USERDATA/Datastores/Datastore");
            Assert.Equal(2, stores.Count);
            Assert.Equal("second", ((XmlElement)stores[0]).GetAttribute("TableName"));
            Assert.Equal("decimal", ((XmlElement)stores[0].SelectSingleNode("Definition/Columns/Column[@Name='Amount']")).GetAttribute("DataType"));
            // DateTime values are written as yyyy-MM-dd HH:mm:ss text, and the DBNull When of the
            // second row is expected to write no When element.
            Assert.Equal("2026-01-02 03:04:05", stores[0].SelectSingleNode("DataRows/DataRow/When").InnerText);
            Assert.Null(stores[0].SelectSingleNode("DataRows/DataRow[2]/When"));
            Assert.Equal("9", ((XmlElement)root.SelectSingleNode("storedParams/RECORD")).GetAttribute("SUBJECTID"));
            Assert.Equal(new[] { "1", "2" }, new[] { ((XmlElement)root.SelectNodes("RECORD")[0]).GetAttribute("SUBJECTID"), ((XmlElement)root.SelectNodes("RECORD")[1]).GetAttribute("SUBJECTID") });

            args.SelectName = "none";
            stores = Root(new XmlRun(args)).SelectNodes("USERDATA/Datastores/Datastore");
            Assert.Single(stores);
            Assert.Equal("first", ((XmlElement)stores[0]).GetAttribute("TableName"));
            args.SelectName = null;
            Assert.Equal(3, Root(new XmlRun(args)).SelectNodes("USERDATA/Datastores/Datastore").Count);
        }

        [Fact]
        public void SearchWritesFilterSortOrderAndRowFilter()
        {
            // ClassID 5 goes on the root, and the BigFilter's id 4 and folder 3 go on FILTER.
            XmlSearch search = new XmlSearch();
            search.ClassID = 5;
            search.Filter = new BigFilter(4);
            search.Filter.FolderID = 3;
            search.SortOrder = new SortOrder();
            // Sort columns keep their order, and Descending and Ascending are written as desc and
            // asc.
            search.SortOrder.BrowseSortColumns.Add(new SortColumn("Name", SortDirection.Descending));
            search.SortOrder.BrowseSortColumns.Add(new SortColumn("Qty", SortDirection.Ascending));
            search.RowFilter.Add("Name", new LikeFilterCondition(LikeOperator.Contains, "an"));
            search.RowFilter.Add("Qty", new CompareFilterCondition(CompareOperator.GreaterThan, 2));
            // A CompareFilterCondition built with no arguments is expected to write operator Equal
            // with an empty valueToCompare.
            search.RowFilter.Add("Note", new CompareFilterCondition());

            XmlElement root = Root(search);
            Assert.Equal("SEARCH", root.Name);
            Assert.Equal("5", root.GetAttribute("CLASSID"));
            Assert.NotNull(root.SelectSingleNode("FILTER[@FILTERID='4'][@FOLDERID='3']"));
            XmlNodeList sort = root.SelectNodes("sortOrder/sortColumns/sortColumn");
            Assert.Equal("desc", ((XmlElement)sort[0]).GetAttribute("direction"));
            Assert.Equal("asc", ((XmlElement)sort[1]).GetAttribute("direction"));
            Assert.Equal("an", root.SelectSingleNode("rowFilter/column[@name='Name']/likeCondition[@operator='Contains']/value").InnerText);
            Assert.Equal("2", root.SelectSingleNode("rowFilter/column[@name='Qty']/compareCondition[@operator='GreaterThan']/valueToCompare").InnerText);
            Assert.Equal("", root.SelectSingleNode("rowFilter/column[@name='Note']/compareCondition[@operator='Equal']/valueToCompare").InnerText);
        }

        [Fact]
        public void MessageGetRecordSharesRelationOfOneRelId()
        {
            XmlMessage message = new XmlMessage();
            // XmlMessage first collects the attributes and relations, then GetRecord writes them
            // into one RECORD with the class, folder and optional subject it is given.
            message.AddAttriubute("Name", "Jan", false);
            // Both calls use RELID 7, so they are expected to share one RELATION element holding
            // two RECORDs; folder 3 is written for subject 11, and folder 0 leaves FOLDERID off
            // subject 12.
            message.AddRelation(7, "R", true, 9, 3, 11);
            message.AddRelation(7, "R", true, 9, 0, 12, XmlMessage.RelationAction.add);
            // A relation given by name with class 0 writes RELNAME and a RECORD without CLASSID;
            // unlike in XmlInsertUpdate, the false flag is written as
            // triggerItemChangeEvents="false".
            message.AddRelation("Owner", "L", false, 0, 0, 13);
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(message.GetRecord(5, 3, 8));
            XmlElement rec = doc.DocumentElement;
            Assert.Equal("8", rec.GetAttribute("SUBJECTID"));
            XmlNodeList byId = rec.SelectNodes("RELATION[@RELID='7']");
            Assert.Single(byId);
            Assert.Equal(2, byId[0].SelectNodes("RECORD").Count);
            Assert.Equal("3", ((XmlElement)byId[0].SelectSingleNode("RECORD[@SUBJECTID='11']")).GetAttribute("FOLDERID"));
            Assert.False(((XmlElement)byId[0].SelectSingleNode("RECORD[@SUBJECTID='12']")).HasAttribute("FOLDERID"));
            XmlElement named = (XmlElement)rec.SelectSingleNode("RELATION[@RELNAME='Owner']");
            Assert.Equal("false", named.GetAttribute("triggerItemChangeEvents"));
            Assert.False(((XmlElement)named.SelectSingleNode("RECORD")).HasAttribute("CLASSID"));
            Assert.Equal("Jan", rec.SelectSingleNode("ATTRIBUTE[@name='Name']").InnerText);
            // GetRecord without a subject id writes no SUBJECTID.
            Assert.False(new XmlDocument { InnerXml = new XmlMessage().GetRecord(5, 3) }.DocumentElement.HasAttribute("SUBJECTID"));
        }

        [Fact]
        public void NInstanceReadsRecordAnswer()
        {
            NInstance instance = new NInstance();
            // The answer's RECORD carries the ids, NAME and keyAttributes asserted below; it has
            // no REFERENCE attribute, so REFERENCE stays null.
            instance.FillInstance("<RETRIEVERESULT STATE=\"SUCCESS\"><RECORD CLASSID=\"5\" SUBJECTID=\"8\" FOLDERID=\"3\" NAME=\"N\" keyAttributes=\"K\">"
                + "<ATTRIBUTE name=\"Name\">Jan</ATTRIBUTE><RELATION RELNAME=\"Owner\" ORIENTATION=\"R\" triggerItemChangeEvents=\"true\" action=\"add\">"
                + "<RECORD CLASSID=\"9\" FOLDERID=\"2\" SUBJECTID=\"11\"/></RELATION><RELATION RELID=\"7\" ORIENTATION=\"L\"/></RECORD>"
                + "<RESULTEDRECORDS><RECORD CLASSID=\"5\" SUBJECTID=\"8\"/></RESULTEDRECORDS></RETRIEVERESULT>");
            Assert.Equal(new[] { 5, 8, 3 }, new[] { instance.ClassID, instance.SubjectID, instance.FolderID });
            Assert.Equal("N", instance.NAME);
            Assert.Null(instance.REFERENCE);
            Assert.Equal("K", instance.KeyAttributes);
            Assert.Equal("Jan", instance.Attributes[0].Value);
            Relation owner = instance.Relations[0];
            Assert.Equal("Owner", owner.RelName);
            // ORIENTATION R maps to RelationSide.Right, and action add maps to RelationAction.add.
            Assert.Equal(RelationSide.Right, owner.Orientation);
            Assert.Equal(RelationAction.add, owner.Action);
            Assert.True(owner.TriggerItemChangeEvents);
            Assert.Equal(new[] { 9, 2, 11 }, new[] { owner.Records[0].ClassID, owner.Records[0].FolderID, owner.Records[0].SubjectID });
            // A RELATION without an action attribute is expected to read as replace.
            Assert.Equal(7, instance.Relations[1].RelationID);
            Assert.Equal(RelationAction.replace, instance.Relations[1].Action);
        }

        [Fact]
        public void NInstanceThrowsOnFailAnswer()
        {
            // A FAIL state throws instead of filling the instance; Text comes from the APPLICATION
            // detail's errorMessage and Detail from its TEXT child. Only the start of each is
            // checked, so text appended after them does not fail the test.
            XmlCommunicator.UnsuccessfulXmlDataException ex = Assert.Throws<XmlCommunicator.UnsuccessfulXmlDataException>(() =>
                new NInstance().FillInstance("<RETRIEVERESULT STATE=\"FAIL\"><RESULTEDRECORDS/><DETAIL LEVEL=\"APPLICATION\" errorMessage=\"Missing\">"
                    + "<TEXT>Record 8</TEXT><RECORD SUBJECTID=\"8\"/></DETAIL></RETRIEVERESULT>"));
            Assert.StartsWith("Missing", ex.Text);
            Assert.StartsWith("Record 8", ex.Detail);
        }
    }
}
