/*
 * Runs the XmlCommunicator client library end to end against an in-process ErpServer.Server
 * listening on a loopback port. ServerFixture picks the port and starts the server once for the
 * test class, and xUnit hands that same instance to ServerTests. Most tests log on through
 * Connector, store records with Save, then send insert, delete, print, run, search, query or
 * retrieve requests and check the XmlResult or exception that comes back. Records stored by one
 * test stay on the shared server for later tests, so each test uses its own class IDs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using XmlCommunicator;
using XmlCommunicator.Search;
using Xunit;

// XmlConnector keeps its credentials and Domain in static fields.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace XmlCommunicator.Tests
{
    /// <summary>
    /// Starts the stand-in server (stubs/ErpServer) on a free 127.0.0.1 port.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// Owned by the fixture: built and started in the constructor, stopped in Dispose.
        /// </summary>
        private readonly ErpServer.Server _Server;

        public ServerFixture()
        {
            // Binding to port 0 makes the OS choose a free port; the listener is stopped right
            // away so the server can bind the same number.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The tests log on with exactly these profiles and user/password pair, so changing
            // them here means changing the tests too.
            _Server = new ErpServer.Server(port, new List<string> { "DEMO", "TEST" }, new Dictionary<string, string> { { "jan", "heslo" } }, 20);
            _Server.Start();
        }

        /// <summary>
        /// Tests pass this to XmlConnector and expect ActiveServer to be this base with
        /// /servicegate.asmx appended.
        /// </summary>
        public string Url
        {
            get { return _Server.BaseUrl; }
        }

        /// <summary>
        /// Exposed so a test can switch the server's Redirect flag for a while.
        /// </summary>
        public ErpServer.Server Server
        {
            get { return _Server; }
        }

        /// <summary>
        /// xUnit calls this after every test in the class has run.
        /// </summary>
        public void Dispose()
        {
            _Server.Stop();
        }
    }

    /// <summary>
    /// The server jobs through the library's public calls against the stand-in server.
    /// </summary>
    public class ServerTests : IClassFixture<ServerFixture>
    {
        private readonly string _Url;
        private readonly ServerFixture _Fixture;

        /// <summary>
        /// xUnit injects the same fixture instance for every test in the class, so server state and
        /// stored records carry over between tests.
        /// </summary>
        public ServerTests(ServerFixture server)
        {
            _Url = server.Url;
            _Fixture = server;
        }

        /// <summary>
        /// Returns a connector that is already logged on to profile DEMO, so callers can read
        /// SessionToken and ActiveServer at once.
        /// </summary>
        private XmlConnector Connector()
        {
            XmlConnector c = new XmlConnector(_Url, "DEMO", "jan", "heslo");
            c.Connect();
            return c;
        }

        /// <summary>
        /// Builds a second connector bound to the first one's ActiveServer and an explicit token,
        /// and calls KeepAlive without Connect, so it probes exactly that token; the tests read "0"
        /// as the reply for a token that is no longer live and "20" for a live one.
        /// </summary>
        private string KeepAliveOf(XmlConnector c, string token)
        {
            return new XmlConnector(_Url, "DEMO", "jan", "heslo", c.ActiveServer, token).KeepAlive();
        }

        /// <summary>
        /// Attributes come as name/value pairs, e.g. Save(c, 110, 0, "Qty", "5", "Note", "x") adds
        /// Qty=5 and Note=x; an odd count makes attributes[i + 1] throw IndexOutOfRangeException.
        /// </summary>
        private static int Save(XmlConnector c, int classId, int folderId, params string[] attributes)
        {
            // Subject ID 0 makes this an insert, and the server replies with the new record's ID.
            Record record = new Record(classId, 0);
            record.FolderID = folderId;
            for (int i = 0; i < attributes.Length; i += 2)
            {
                record.Attributes.Add(new Attribute(attributes[i], attributes[i + 1], false));
            }
            XmlInsertUpdate request = new XmlInsertUpdate();
            request.Records.Add(record);
            // The first resulted record is the new ID as a string, parsed so that callers can
            // build Record, print and filter arguments from it.
            return int.Parse((string)request.Process(c).ResultedRecords[0]);
        }

        [Fact]
        public void FindsActiveServerAndProfiles()
        {
            // With Redirect on, asking the base URL for its active server gives back the base URL
            // itself.
            string active = XmlConnector.GetActiveServer(_Url);
            Assert.Equal(_Url, active);
            Assert.Equal(new[] { "DEMO", "TEST" }, XmlConnector.GetProfiles(active));
            // A trailing slash must give the same profile list, and an unknown path must throw
            // rather than return an empty list.
            Assert.Equal(new[] { "DEMO", "TEST" }, XmlConnector.GetProfiles(active + "/"));
            Assert.Throws<XmlConnector.XmlConnectorException>(() => XmlConnector.GetProfiles(_Url + "/nowhere"));

            // With Redirect off, a connector given the data.asmx endpoint still ends up at
            // servicegate.asmx; the finally block turns Redirect back on because every later test
            // shares the fixture.
            _Fixture.Server.Redirect = false;
            try
            {
                XmlConnector c = new XmlConnector(_Url + "/data.asmx", "DEMO", "jan", "heslo");
                c.Connect();
                Assert.Equal(_Url + "/servicegate.asmx", c.ActiveServer);
            }
            finally
            {
                _Fixture.Server.Redirect = true;
            }
        }

        [Fact]
        public void LogsOnAndReusesLiveToken()
        {
            XmlConnector c = new XmlConnector(_Url, "DEMO", "jan", "heslo", "EN");
            c.Connect();
            Assert.False(string.IsNullOrEmpty(c.SessionToken));
            Assert.Equal("DEMO", c.Profile);
            Assert.Equal(_Url + "/servicegate.asmx", c.ActiveServer);
            // Given a live token and its server, Connect keeps that token instead of logging on
            // again.
            XmlConnector reused = new XmlConnector(_Url, "DEMO", "jan", "heslo", "EN", c.ActiveServer, c.SessionToken);
            reused.Connect();
            Assert.Equal(c.SessionToken, reused.SessionToken);
            // Only constructs the connector; without Connect, these unreachable values must not
            // make the constructor throw.
            new XmlConnector(_Url + "/nowhere", "DEMO", "jan", "heslo", "EN", _Url + "/nowhere/servicegate.asmx", "dead");
            Assert.Equal("20", c.KeepAlive());
            string old = c.SessionToken;
            // Reconnect must issue a new token and retire the old one, which KeepAliveOf then
            // reports as "0".
            c.Reconnect();
            Assert.NotEqual(old, c.SessionToken);
            Assert.Equal("0", KeepAliveOf(c, old));
            // LogOn can switch to the second profile on the same connector, and its reply text
            // ends with ",20".
            Assert.EndsWith(",20", c.LogOn("TEST", "jan", "heslo", "CZ", ""));
        }

        [Fact]
        public void WrongPasswordOrProfileThrows()
        {
            // The first call uses a password other than the one registered in the fixture, and the
            // second uses a profile the server does not list.
            Assert.Throws<XmlConnector.XmlConnectorException>(() => new XmlConnector(_Url, "DEMO", "jan", "spatne").Connect());
            Assert.Throws<XmlConnector.XmlConnectorException>(() => new XmlConnector(_Url, "NONE", "jan", "heslo").Connect());
        }

        [Fact]
        public void DeadTokenReusedLogsOnAnew()
        {
            XmlConnector c = Connector();
            string dead = c.SessionToken;
            // Ends the session on the server only; the reused connector must notice that the token
            // is dead and log on again instead of keeping it.
            XmlConnector.DisconnectSession(c.ActiveServer, dead);
            XmlConnector reused = new XmlConnector(_Url, "DEMO", "jan", "heslo", c.ActiveServer, dead);
            reused.Connect();
            Assert.NotEqual(dead, reused.SessionToken);
            Assert.Equal("20", reused.KeepAlive());
        }

        [Fact]
        public void KeepsAliveAndLogsOffWhenIdle()
        {
            // Built with the extra argument 1, the connector clears SessionToken by itself once
            // idle; the loop polls once a second, at most 90 times, and stops early as soon as the
            // token is gone.
            XmlConnector c = new XmlConnector(_Url, "DEMO", "jan", "heslo", 1);
            c.Connect();
            string token = c.SessionToken;
            Assert.Equal("20", c.KeepAlive());
            for (int i = 0; i < 90 && c.SessionToken != null; i++)
            {
                Thread.Sleep(1000);
            }
            c.CasOdpojeni = 0;
            Assert.Null(c.SessionToken);
            Assert.Equal("0", KeepAliveOf(c, token));
        }

        [Fact]
        public void LogsOff()
        {
            XmlConnector c = Connector();
            string token = c.SessionToken;
            c.Disconnect();
            Assert.Null(c.SessionToken);
            Assert.Equal("0", KeepAliveOf(c, token));
        }

        [Fact]
        public void DomainSignOn()
        {
            try
            {
                // Created with an empty user and password before any credential exists, yet it
                // connects afterwards, so Connect uses the static credential current at call time,
                // not at construction.
                XmlConnector early = new XmlConnector(_Url, "DEMO", "", "");
                XmlConnector.CreateCredential("jan", "heslo", "FIRMA");
                early.Connect();
                Assert.Equal(XmlConnector.Authentication.Logged, XmlConnector.AuthenticationState);
                Assert.Equal("FIRMA", ((NetworkCredential)XmlConnector.Credentials).Domain);
                // A user name unknown to the server still connects while the static credential is
                // set, so that credential takes precedence over the constructor's values.
                XmlConnector c = new XmlConnector(_Url, "DEMO", "nobody", "nothing");
                c.Connect();
                Assert.Equal("20", c.KeepAlive());

                // With the static credential's password changed, an empty-user connect must fail.
                XmlConnector.CreateCredential("jan", "spatne", "FIRMA");
                Assert.Throws<XmlConnector.XmlConnectorException>(() => new XmlConnector(_Url, "DEMO", "", "").Connect());
                // Resetting the credential alone gives NotLogged; the state is None only after
                // Domain is cleared as well.
                XmlConnector.ResetCredential();
                Assert.Equal(XmlConnector.Authentication.NotLogged, XmlConnector.AuthenticationState);
            }
            finally
            {
                // Runs even if an assertion fails, so that static credential and Domain do not
                // leak into later tests.
                XmlConnector.ResetCredential();
                XmlConnector.Domain = null;
            }
            Assert.Equal(XmlConnector.Authentication.None, XmlConnector.AuthenticationState);
        }

        [Fact]
        public void SendsRawXmlAndRepeatsItAfterLostSession()
        {
            XmlConnector c = new XmlConnector(_Url, "DEMO", "jan", "heslo");
            // No Connect first: ProcessXml logs on by itself, and a delete of a subject that does
            // not exist comes back as FAIL text rather than an exception.
            string answer = c.ProcessXml("<DELETE><RECORD CLASSID=\"60\" SUBJECTID=\"999999\"/></DELETE>");
            Assert.StartsWith("<DELETERESULT STATE=\"FAIL\">", answer);
            Assert.NotNull(c.SessionToken);

            string token = c.SessionToken;
            // The session is ended on the server, so the next ProcessXml must log on again and
            // resend the request, which shows up as SUCCESS under a new token.
            XmlConnector.DisconnectSession(c.ActiveServer, token);
            answer = c.ProcessXml("<QUERYSELECT RESULTTYPE=\"RECORDIDS\" CLASSID=\"60\" SELECT=\"*\"/>");
            Assert.Equal(XmlResult.ResultState.SUCCESS, new XmlResult(answer).STATE);
            Assert.NotEqual(token, c.SessionToken);
        }

        [Fact]
        public void InsertsAndUpdatesRecords()
        {
            XmlConnector c = Connector();
            // A record without attributes, used only as the target of the relations below.
            int other = Save(c, 71, 0);
            Record record = new Record(70, 0);
            record.FolderID = 3;
            record.Attributes.Add(new Attribute("Name", "Jan", true));
            record.Relations.Add(new Relation(7, RelationSide.Right, false, 71, 0, new[] { new SqlInt32(other) }));
            Slaves slaves = new Slaves();
            Slave slave = new Slave();
            slave.Attributes.Add(new Attribute("Qty", "1", false));
            slaves.Entries.Add(slave);
            XmlInsertUpdate insert = new XmlInsertUpdate();
            // The record is passed by ref and may be replaced, so it is added to Records only
            // after this call.
            insert.AddSlavesToRecord(ref record, slaves);
            insert.Records.Add(record);
            XmlResult result = insert.Process(c);
            Assert.Equal(XmlResult.ResultState.SUCCESS, result.STATE);
            int id = int.Parse((string)result.ResultedRecords[0]);

            Record update = new Record(70, id);
            update.Attributes.Add(new Attribute("Name", "Petr", false));
            // Relation ID 0 with RelName set addresses the relation by its name instead of its ID.
            Relation named = new Relation(0, RelationSide.Left, false, RelationAction.add);
            named.RelName = "Owner";
            named.Records.Add(new Record(71, other));
            update.Relations.Add(named);
            Relation removed = new Relation(7, RelationSide.Right, false, RelationAction.remove);
            removed.Records.Add(new Record(71, other));
            update.Relations.Add(removed);
            // Inserting the same slave again on update leaves two SLAVE nodes, which the last
            // assertion counts.
            Slaves changes = new Slaves(SlavesAction.Insert);
            changes.Entries.Add(slave);
            XmlInsertUpdate change = new XmlInsertUpdate();
            change.AddSlavesToRecord(ref update, changes);
            change.Records.Add(update);
            Assert.Equal(new object[] { id.ToString() }, change.Process(c).ResultedRecords.ToArray());

            // FolderID is still 3 from the insert, because the update never set it; relation 7 is
            // empty after the remove, and the named relation holds the target record.
            NInstance stored = XmlCommunicator.XmlRetrieve(c, 70, 0, id);
            Assert.Equal(3, stored.FolderID);
            Assert.Equal("Petr", stored.Attributes[0].Value);
            Assert.Empty(stored.Relations[0].Records);
            Assert.Equal(other, stored.Relations[1].Records[0].SubjectID);
            Assert.Equal(2, new System.Xml.XmlDocument { InnerXml = XmlCommunicator.XmlRetrieveXml(c, 70, 0, id) }.SelectNodes("//SLAVE").Count);
        }

        [Fact]
        public void DeletesRecordsAndFailsOnMissingOne()
        {
            XmlConnector c = Connector();
            int id = Save(c, 80, 0, "Name", "Jan");
            XmlDelete delete = new XmlDelete();
            delete.Records.Add(new Record(80, id));
            XmlResult result = delete.Process(c);
            Assert.Equal(XmlResult.ResultState.SUCCESS, result.STATE);
            Assert.Equal(new object[] { id.ToString() }, result.ResultedRecords.ToArray());

            // Deleting the same record a second time fails; a FAIL result lists the ID under
            // Records, not ResultedRecords, and carries a failure text.
            result = delete.Process(c);
            Assert.Equal(XmlResult.ResultState.FAIL, result.STATE);
            Assert.True(result.IsNotEmpty(result.FailTextApp));
            Assert.Equal(new object[] { id.ToString() }, result.Records.ToArray());
        }

        [Fact]
        public void PrintsRecordsWithAuditlog()
        {
            XmlConnector c = Connector();
            int id = Save(c, 90, 0);
            XmlPrintArgs args = new XmlPrintArgs();
            // One saved ID and one that was never stored, so the print partly succeeds: the state
            // is SuccessWithWarning, the message names 999999, and only the saved ID comes back.
            args.AddRecords(90, new[] { id, 999999 });
            args.Sablona = 40;
            args.PrinterName = "LPT1";
            args.Copies = 2;
            XmlResult result = new XmlPrint(args).Process(c);
            Assert.Equal(XmlResult.AuditlogState.SuccessWithWarning, result.State);
            Assert.True(result.AuditlogID > 0);
            Assert.Contains("(info) Record " + id + " printed with report 40 to LPT1, copies 2", result.AuditlogTextApp);
            Assert.Contains("999999", result.Messages.message);
            Assert.Equal(new object[] { id.ToString() }, result.ResultedRecords.ToArray());

            // Without a Sablona value the same arguments make the print fail.
            args.Sablona = 0;
            Assert.Equal(XmlResult.ResultState.FAIL, new XmlPrint(args).Process(c).STATE);
        }

        [Fact]
        public void RunsFunction()
        {
            XmlConnector c = Connector();
            XMLRunArgs args = new XMLRunArgs(12, 100);
            args.SubjectID.Add(5);
            args.Parametry.Add("limit", 3);
            DataTable first = new DataTable("first");
            first.Columns.Add("Amount", typeof(decimal));
            first.Rows.Add(1.5m);
            DataTable chosen = first.Clone();
            chosen.TableName = "chosen";
            chosen.Rows.Add(2.5m);
            chosen.Rows.Add(3.5m);
            args.UserData.Add(first);
            args.UserData.Add(chosen);
            // With two user tables, SelectName picks which one is returned as OutputParams: here
            // "chosen", with rows 2.5 and 3.5, so the row count is "2" and Rows[1] holds 3.5.
            args.SelectName = "chosen";
            XmlResult result = new XmlRun(args).Process(c);
            Assert.Equal(new object[] { "5" }, result.ResultedRecords.ToArray());
            Assert.Equal("chosen", result.OutputParams.TableName);
            Assert.Equal("2", result.OuputParamsRowCount);
            Assert.Equal(3.5m, result.OutputParams.Rows[1]["Amount"]);

            // Called by FunctionName instead of the numeric constructor, the function returns its
            // parameters as output, and the limit comes back as the string "3".
            args = new XMLRunArgs();
            args.FunctionName = "Recalc";
            args.Parametry.Add("limit", 3);
            result = new XmlRun(args).Process(c);
            Assert.Equal("3", result.OutputParams.Rows[0]["limit"]);

            // With neither a function ID nor a name, the run fails and OutputParams stays null.
            args.FunctionName = null;
            result = new XmlRun(args).Process(c);
            Assert.Equal(XmlResult.ResultState.FAIL, result.STATE);
            Assert.Null(result.OutputParams);
        }

        [Fact]
        public void AdHocFilterSelectsRecords()
        {
            XmlConnector c = Connector();
            int low = Save(c, 110, 0, "Qty", "1");
            int mid = Save(c, 110, 0, "Qty", "5", "Note", "x");
            int high = Save(c, 110, 0, "Qty", "10");
            AdHocFilter filter = new AdHocFilter(0, 110);
            // Qty between 2 and 10 drops low (1), Note null drops mid, and high (10) stays, so the
            // bounds are inclusive; the delete removes exactly high.
            filter.AddFilterAttribute(1, 110, AHRowType.Master, "Qty", AHOperator.between, 2, 10);
            filter.AddFilterAttribute(1, 110, AHRowType.Master, "Note", AHOperator.Null, null, null);
            filter.AddFilterRelation(1, 7, RelationSide.Left, AHOperator.equal, 1, null);
            XmlDelete delete = new XmlDelete();
            delete.AHFilter = filter;
            Assert.Equal(new object[] { high.ToString() }, delete.Process(c).ResultedRecords.ToArray());

            // The same filter object is reused with new items; Qty below 9 matches low (1) and mid
            // (5) in insertion order.
            filter.Items.Clear();
            filter.AddFilterAttribute(1, 110, AHRowType.Master, "Qty", AHOperator.lessThan, 9, null);
            XmlSearch search = new XmlSearch();
            search.ClassID = 110;
            search.AHFilter = filter;
            Assert.Equal(new object[] { low.ToString(), mid.ToString() }, search.Process(c).ResultedRecords.ToArray());
        }

        [Fact]
        public void SearchesByFilterSortOrderAndConditions()
        {
            XmlConnector c = Connector();
            // Folder 3 holds Anna 9, Hana 10, Dana 2 and Eva 20, while Jana 12 sits in folder 4
            // and is ruled out by FolderID.
            int a = Save(c, 120, 3, "Name", "Anna", "Qty", "9");
            int b = Save(c, 120, 3, "Name", "Hana", "Qty", "10");
            Save(c, 120, 4, "Name", "Jana", "Qty", "12");
            int d = Save(c, 120, 3, "Name", "Dana", "Qty", "2");
            Save(c, 120, 3, "Name", "Eva", "Qty", "20");
            XmlSearch search = new XmlSearch();
            search.ClassID = 120;
            search.Filter = new BigFilter(1);
            search.Filter.FolderID = 3;
            search.SortOrder = new SortOrder();
            search.SortOrder.BrowseSortColumns.Add(new SortColumn("Qty", SortDirection.Descending));
            search.RowFilter.Add("Name", new LikeFilterCondition(LikeOperator.Contains, "AN"));
            search.RowFilter.Add("Qty", new CompareFilterCondition(CompareOperator.LessThanOrEqual, 10));
            XmlResult result = search.Process(c);
            // Contains "AN" is matched without regard to case (Anna, Hana, Dana), Qty <= 10 also
            // rules out Eva, and descending Qty gives Hana 10, Anna 9, Dana 2.
            Assert.Equal(new object[] { b.ToString(), a.ToString(), d.ToString() }, result.ResultedRecords.ToArray());

            // Sorting now by column index 1 ascending, and DoesNotStartWith "h" drops Hana
            // regardless of case; the expected order Dana 2, Anna 9 matches ascending Qty.
            search.SortOrder.BrowseSortColumns[0] = new SortColumn();
            search.SortOrder.BrowseSortColumns[0].ColumnIndex = 1;
            search.SortOrder.BrowseSortColumns[0].Sort = SortDirection.Ascending;
            search.RowFilter["Name"] = new LikeFilterCondition(LikeOperator.DoesNotStartWith, "h");
            Assert.Equal(new object[] { d.ToString(), a.ToString() }, search.Process(c).ResultedRecords.ToArray());
        }

        [Fact]
        public void SavesBuiltMessageAndThrowsOnFailure()
        {
            XmlConnector c = Connector();
            int owner = Save(c, 131, 0);
            XmlMessage message = new XmlMessage();
            message.AddAttriubute("Name", "Jan", false);
            // Three relations: by ID 7 on side "R", by ID 8 on side "L" with an add action, and by
            // the name Owner; the retrieve reads them back in that order.
            message.AddRelation(7, "R", false, 131, 0, owner);
            message.AddRelation(8, "L", false, 131, 0, owner, XmlMessage.RelationAction.add);
            message.AddRelation("Owner", "L", false, 131, 0, owner);
            XmlResult result = XmlCommunicator.XmlInsertUpdate(c, message.GetRecord(130, 3));
            int id = int.Parse((string)result.ResultedRecords[0]);
            NInstance stored = XmlCommunicator.XmlRetrieve(c, 130, 0, id);
            Assert.Equal(3, stored.Relations.Count);
            Assert.Equal("Owner", stored.Relations[2].RelName);

            // Class ID 0 makes the save fail, and this helper throws instead of returning a FAIL
            // result.
            Assert.Throws<XmlCommunicator.UnsuccessfulXmlDataException>(() => XmlCommunicator.XmlInsertUpdate(c, message.GetRecord(0, 3)));
        }

        [Fact]
        public void QueriesClassIntoTable()
        {
            XmlConnector c = Connector();
            int jan = Save(c, 140, 0, "Name", "Jan", "City", "Brno");
            int eva = Save(c, 140, 0, "Name", "Eva");
            // RECORDIDS returns the two IDs in the order they were saved.
            string text = XmlCommunicator.XmlQuerySelect(c, 140, XmlCommunicator.XmlQuerySelectTypes.RECORDIDS, "Name");
            Assert.Equal(new object[] { jan.ToString(), eva.ToString() }, new XmlResult(text).ResultedRecords.ToArray());

            // DATASET types SUBJECTID as int, and the City attribute, never set for the second
            // record, comes back as DBNull.
            DataTable table = XmlCommunicator.XmlQuerySelectDT(c, 140, XmlCommunicator.XmlQuerySelectTypes.DATASET, "Name, City");
            Assert.Equal(typeof(int), table.Columns["SUBJECTID"].DataType);
            Assert.Equal(new object[] { eva, "Eva", DBNull.Value }, table.Rows[1].ItemArray);

            // A column the class does not have makes the query fail, shown as FAIL in the returned
            // text.
            text = XmlCommunicator.XmlQuerySelect(c, 140, XmlCommunicator.XmlQuerySelectTypes.DATASET, "Name,Street");
            Assert.Equal(XmlResult.ResultState.FAIL, new XmlResult(text).STATE);
        }

        [Fact]
        public void RetrievesRecordOrNewOne()
        {
            XmlConnector c = Connector();
            int id = Save(c, 150, 3, "Name", "Jan");
            // XmlRetrieveXml returns the raw XML that XmlRetrieve parses into an NInstance.
            Assert.Contains("<ATTRIBUTE name=\"Name\">Jan</ATTRIBUTE>", XmlCommunicator.XmlRetrieveXml(c, 150, 0, id));
            NInstance stored = XmlCommunicator.XmlRetrieve(c, 150, 0, id);
            Assert.Equal(id, stored.SubjectID);
            Assert.Equal("Jan", stored.Attributes[0].Value);

            // Subject ID 0 returns an empty template in the given folder, with the class's
            // attributes holding empty strings, and stores nothing.
            NInstance created = XmlCommunicator.XmlRetrieve(c, 150, 7, 0);
            Assert.Equal(0, created.SubjectID);
            Assert.Equal(7, created.FolderID);
            Assert.Equal("Name", created.Attributes[0].Name);
            Assert.Equal("", created.Attributes[0].Value);

            // Retrieving a subject that was never stored throws rather than returning an empty
            // instance.
            Assert.Throws<XmlCommunicator.UnsuccessfulXmlDataException>(() => XmlCommunicator.XmlRetrieve(c, 150, 0, 999999));
        }
    }
}
