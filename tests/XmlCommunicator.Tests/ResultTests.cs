/*
 * Feeds answer XML strings, a DataSet document and a temporary file to XmlResult, MyXmlReader, the
 * static conversion helpers of XmlCommunicator and XmlRequest.CleanInvalidXmlChars, and checks
 * what they read back. DataSetXml is the shared input: ReadToDataTable parses it whole, while the
 * MyXmlReader test writes it to a temporary file and reads it row by row. No server is used.
 */
using System;
using System.Data;
using System.Data.SqlTypes;
using System.IO;
using System.Xml;
using XmlCommunicator;
using Xunit;

namespace XmlCommunicator.Tests
{
    /// <summary>
    /// Reading answers and data sets, conversions: the jobs that need no server.
    /// </summary>
    public class ResultTests
    {
        [Fact]
        public void ResultReadsFailDetail()
        {
            string xml = "<DELETERESULT STATE=\"FAIL\"><RESULTEDRECORDS><RECORD SUBJECTID=\"3\"/></RESULTEDRECORDS>"
                + "<DETAIL LEVEL=\"APPLICATION\" errorMessage=\"Not found\"><TEXT>Record 8</TEXT><RECORD SUBJECTID=\"8\"/></DETAIL>"
                + "<DETAIL LEVEL=\"SYSTEM\" errorMessage=\"Sys\"><TEXT>Trace</TEXT></DETAIL></DELETERESULT>";
            // The FAIL answer carries both a RESULTEDRECORDS list and DETAIL elements.
            // ResultedRecords takes subject 3 from the list, Records takes subject 8 from the
            // APPLICATION detail, and each fail text ends in \r\n.
            XmlResult result = new XmlResult(xml);
            Assert.Equal(XmlResult.ResultState.FAIL, result.STATE);
            Assert.Equal(xml, result.RawXML);
            Assert.Equal(new object[] { "3" }, result.ResultedRecords.ToArray());
            Assert.Equal(new object[] { "8" }, result.Records.ToArray());
            Assert.Equal("Not found\r\n", result.FailTextApp);
            Assert.Equal("Record 8\r\n", result.FailTextAppDetail);
            Assert.Equal("Sys\r\n", result.FailTextSys);
            Assert.Equal("Trace\r\n", result.FailTextSysDetail);
            // Messages.message is expected to repeat the APPLICATION error text.
            Assert.Equal(result.FailTextApp, result.Messages.message);
            // A STATE value that is not recognized is expected to read as FAIL.
            Assert.Equal(XmlResult.ResultState.FAIL, new XmlResult("<X STATE=\"?\"/>").STATE);
        }

        [Fact]
        public void ResultReadsAuditlogAndRecordsWithoutResultedRecords()
        {
            // Without RESULTEDRECORDS, the top-level RECORD is expected to fill ResultedRecords;
            // the auditlog id and state are read into AuditlogID and State, which is separate from
            // STATE.
            XmlResult result = new XmlResult("<PRINTRESULT STATE=\"SUCCESS\"><RECORD SUBJECTID=\"4\"/><auditlog id=\"17\" state=\"successWithWarning\">"
                + "<entry level=\"application\" severity=\"info\"><text>printed</text></entry>"
                + "<entry level=\"application\" severity=\"warning\"><text>missing</text></entry>"
                + "<entry level=\"system\" severity=\"info\"><text>sys</text></entry></auditlog></PRINTRESULT>");
            Assert.Equal(XmlResult.ResultState.SUCCESS, result.STATE);
            Assert.Equal(new object[] { "4" }, result.ResultedRecords.ToArray());
            Assert.Equal(17, result.AuditlogID);
            Assert.Equal(XmlResult.AuditlogState.SuccessWithWarning, result.State);
            // Each entry is written as (severity) text followed by \r\n and split by level: the
            // two application entries go to AuditlogTextApp and the system entry to
            // AuditlogTextSys.
            Assert.Equal("(info) printed\r\n(warning) missing\r\n", result.AuditlogTextApp);
            Assert.Equal("(info) sys\r\n", result.AuditlogTextSys);
            // Messages.message is expected to hold only the warning entry, with the severity
            // dropped but its leading space kept; the system text is expected in Detail.
            Assert.Equal(" missing\r\n", result.Messages.message);
            Assert.Contains("(info) sys", result.Messages.Detail);
        }

        [Fact]
        public void ResultReadsOutputParams()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<RUNRESULT STATE=\"SUCCESS\"><RECORD SUBJECTID=\"4\"/><OUTPUTPARAMS><Datastores><Datastore TableName=\"out#2\"><Definition><Columns>"
                + "<Column Name=\"Amount\" DataType=\"decimal\"/><Column Name=\"When\" DataType=\"dateTime\"/><Column Name=\"A_x0020_B\" DataType=\"string\"/>"
                + "</Columns></Definition><DataRows><DataRow><Amount>1.5</Amount><When>2026-01-02 03:04:05</When><A_x0020_B>x</A_x0020_B></DataRow>"
                + "<DataRow><Amount IsNull=\"True\"/></DataRow></DataRows></Datastore></Datastores></OUTPUTPARAMS></RUNRESULT>");
            // Here the top-level RECORD is expected not to fill ResultedRecords, unlike in the
            // PRINTRESULT answer above; the table name out#2 is split into TableName out and
            // OuputParamsRowCount 2, kept as a string.
            XmlResult result = new XmlResult(doc.DocumentElement);
            Assert.Empty(result.ResultedRecords);
            Assert.Equal("out", result.OutputParams.TableName);
            Assert.Equal("2", result.OuputParamsRowCount);
            Assert.Equal(1.5m, result.OutputParams.Rows[0]["Amount"]);
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5), result.OutputParams.Rows[0]["When"]);
            // The encoded column name A_x0020_B is decoded to A B.
            Assert.Equal("x", result.OutputParams.Rows[0]["A B"]);
            // IsNull="True" on a cell gives DBNull in that column.
            Assert.True(result.OutputParams.Rows[1].IsNull("Amount"));

            // OUTPUTPARAMS holding a Datastore that is not wrapped in Datastores, with a column
            // that has no DataType, is expected to throw.
            Assert.Throws<XmlCommunicator.UnsuccessfulXmlDataException>(() => new XmlResult("<RUNRESULT><OUTPUTPARAMS><Datastore TableName=\"t\">"
                + "<Definition><Columns><Column Name=\"A\"/></Columns></Definition></Datastore></OUTPUTPARAMS></RUNRESULT>"));
        }

        /// <summary>
        /// A DataSet written with its inline schema. msprop:AllowDBNullFromDB marks which columns
        /// accept nulls, Full_x0020_Name has only a maxLength 20 restriction, and Price uses a
        /// comma as decimal separator. The second row has empty elements and no Full_x0020_Name at
        /// all.
        /// </summary>
        private const string DataSetXml = "<NewDataSet><xs:schema id=\"NewDataSet\" xmlns=\"\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\""
            + " xmlns:msdata=\"urn:schemas-microsoft-com:xml-msdata\" xmlns:msprop=\"urn:schemas-microsoft-com:xml-msprop\">"
            + "<xs:element name=\"NewDataSet\" msdata:IsDataSet=\"true\"><xs:complexType><xs:choice minOccurs=\"0\" maxOccurs=\"unbounded\">"
            + "<xs:element name=\"Table1\"><xs:complexType><xs:sequence>"
            + "<xs:element name=\"ID\" msprop:AllowDBNullFromDB=\"False\" type=\"xs:int\" minOccurs=\"0\"/>"
            + "<xs:element name=\"Price\" msprop:AllowDBNullFromDB=\"False\" type=\"xs:decimal\" minOccurs=\"0\"/>"
            + "<xs:element name=\"Born\" msprop:AllowDBNullFromDB=\"False\" type=\"xs:dateTime\" minOccurs=\"0\"/>"
            + "<xs:element name=\"Note\" msprop:AllowDBNullFromDB=\"True\" type=\"xs:string\" minOccurs=\"0\"/>"
            + "<xs:element name=\"Full_x0020_Name\" minOccurs=\"0\"><xs:simpleType><xs:restriction base=\"xs:string\"><xs:maxLength value=\"20\"/>"
            + "</xs:restriction></xs:simpleType></xs:element></xs:sequence></xs:complexType></xs:element></xs:choice></xs:complexType></xs:element>"
            + "</xs:schema>\n <Table1>\n  <ID>1</ID><Price>2,5</Price><Born>2026-01-02T00:00:00</Born><Note>n</Note><Full_x0020_Name>Jan Novak</Full_x0020_Name></Table1>"
            + "<Table1><ID/><Price/><Born/><Note/></Table1></NewDataSet>";

        [Fact]
        public void ReadToDataTableTypesColumnsAndRows()
        {
            // Column types follow the schema's xs types; the restricted column with no type
            // becomes string, with MaxLength 20 and the decoded name Full Name.
            DataTable table = MyXmlReader.ReadToDataTable(DataSetXml, "Table1");
            Assert.Equal(new[] { typeof(int), typeof(decimal), typeof(DateTime), typeof(string), typeof(string) },
                new[] { table.Columns[0].DataType, table.Columns[1].DataType, table.Columns[2].DataType, table.Columns[3].DataType, table.Columns[4].DataType });
            Assert.Equal("Full Name", table.Columns[4].ColumnName);
            Assert.Equal(20, table.Columns[4].MaxLength);
            // AllowDBNull follows AllowDBNullFromDB, and a column without it allows nulls.
            Assert.True(table.Columns["Note"].AllowDBNull);
            Assert.False(table.Columns["ID"].AllowDBNull);
            Assert.True(table.Columns["Full Name"].AllowDBNull);
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal(new object[] { 1, 2.5m, new DateTime(2026, 1, 2), "n", "Jan Novak" }, table.Rows[0].ItemArray);
            // Empty elements in non-nullable columns are expected to read as 0, 0m and
            // DateTime.MinValue, while the empty Note and the missing Full Name read as DBNull.
            Assert.Equal(new object[] { 0, 0m, DateTime.MinValue, DBNull.Value, DBNull.Value }, table.Rows[1].ItemArray);

            // Malformed XML is expected to surface as UnsuccessfulXmlDataException.
            Assert.Throws<XmlCommunicator.UnsuccessfulXmlDataException>(() => MyXmlReader.ReadToDataTable("<a><b></a>", "Table1"));
        }

        [Fact]
        public void ReaderReadsFileRowByRowAndCloseDeletesIt()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, DataSetXml);
            // MyXmlReader reads one row per Read call and returns false after the last row; Close
            // deletes the file, so the test does not remove the temporary file itself.
            MyXmlReader reader = new MyXmlReader(path);
            Assert.True(reader.Read());
            Assert.Equal("Jan Novak", reader.Row["Full Name"]);
            Assert.True(reader.Read());
            Assert.Equal(0, reader.Row["ID"]);
            Assert.False(reader.Read());
            reader.Close();
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void ConvertsValuesAndTypeNames()
        {
            // A comma decimal separator is accepted, and text that does not parse returns the
            // given default.
            Assert.Equal(1.5m, XmlCommunicator.ConvertToDecimal("1,5", 0m));
            Assert.Equal(7m, XmlCommunicator.ConvertToDecimal("x", 7m));
            // Six digits are read as yyMMdd, so 240131 gives 31 January 2024.
            Assert.Equal(new DateTime(2024, 1, 31), XmlCommunicator.ConvertToDateTime("240131"));
            foreach (Type type in new[] { typeof(char), typeof(byte[]), typeof(DateTime), typeof(decimal), typeof(int), typeof(long), typeof(string), typeof(SqlBinary), typeof(object) })
            {
                // Each listed type is expected to survive the round trip to its XML type name and
                // back.
                Assert.Equal(type, XmlCommunicator.XmlDataTypeNameInverse(XmlCommunicator.XmlDataTypeName(type)));
            }
            // SqlMoney maps one way to decimal; Guid has no name and gives empty text, and an
            // unknown name such as money throws.
            Assert.Equal("decimal", XmlCommunicator.XmlDataTypeName(typeof(SqlMoney)));
            Assert.Equal("", XmlCommunicator.XmlDataTypeName(typeof(Guid)));
            Assert.Throws<ArgumentException>(() => XmlCommunicator.XmlDataTypeNameInverse("money"));
        }

        [Fact]
        public void CleanInvalidXmlCharsKeepsValidText()
        {
            Assert.Equal("a\tb\U0001F600c", XmlRequest.CleanInvalidXmlChars("a\u0001\tb\U0001F600\uFFFEc\uD800"));
            Assert.Null(XmlRequest.CleanInvalidXmlChars(null));
        }
    }
}
