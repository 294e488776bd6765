/*
 * Runs one round trip against the server named by args[0], logging in with args[1] to args[3] as
 * profile, user and password. It lists the profiles of the active server and connects. It then
 * inserts two records in one INSERTUPDATE, reads the class back as a DataTable, retrieves the
 * first new record and deletes both. The retrieve and delete steps use the SUBJECTIDs that the
 * insert returned in saved.ResultedRecords, so they act on exactly the records this run created.
 */
using System;
using System.Data;
using XmlCommunicator;

namespace Example
{
    /// <summary>
    /// Example: Example.exe URL PROFILE USER PASSWORD
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Every request below names this one class, so the inserted, queried, retrieved and
        /// deleted records all meet in it.
        /// </summary>
        private const int ClassId = 5;

        public static void Main(string[] args)
        {
            // Called with the URL alone, before any XmlConnector exists; the profile list is then
            // asked of the server it returns, not of args[0].
            string active = XmlConnector.GetActiveServer(args[0]);
            Console.WriteLine("Profiles on {0}: {1}", active, string.Join(", ", XmlConnector.GetProfiles(active)));

            // One connector is connected here, passed to every later request and disconnected only
            // at the end.
            XmlConnector c = new XmlConnector(args[0], args[1], args[2], args[3]);
            c.Connect();

            XmlInsertUpdate insert = new XmlInsertUpdate();
            insert.Records.Add(NewRecord("Jan Novák", "Brno", "541 000 111"));
            insert.Records.Add(NewRecord("Eva Malá", "Praha", "222 000 333"));
            // ResultedRecords items are read as strings below, cast at the retrieve and enumerated
            // as string at the delete, and each is parsed with int.Parse.
            XmlResult saved = insert.Process(c);
            Console.WriteLine("Saved: {0}, records {1}", saved.STATE, string.Join(", ", saved.ResultedRecords.ToArray()));

            // Asks for the Name, City and Phone columns of the class, returned as a DataTable
            // through the DATASET result type.
            DataTable table = XmlCommunicator.XmlCommunicator.XmlQuerySelectDT(c, ClassId, XmlCommunicator.XmlCommunicator.XmlQuerySelectTypes.DATASET, "Name,City,Phone");
            foreach (DataRow row in table.Rows)
            {
                Console.WriteLine("Row: {0}", string.Join(" | ", row.ItemArray));
            }

            // Uses the first SUBJECTID from the insert; a non-numeric entry makes int.Parse throw
            // FormatException.
            NInstance record = XmlCommunicator.XmlCommunicator.XmlRetrieve(c, ClassId, 0, int.Parse((string)saved.ResultedRecords[0]));
            foreach (XmlCommunicator.Attribute attribute in record.Attributes)
            {
                Console.WriteLine("Record {0}: {1} = {2}", record.SubjectID, attribute.Name, attribute.Value);
            }

            XmlDelete delete = new XmlDelete();
            // Every inserted SUBJECTID becomes one Record in a single DELETE message.
            foreach (string subjectId in saved.ResultedRecords)
            {
                delete.Records.Add(new Record(ClassId, int.Parse(subjectId)));
            }
            Console.WriteLine("Deleted: {0}", delete.Process(c).STATE);

            c.Disconnect();
        }

        /// <summary>
        /// Builds a record of ClassId with SubjectID 0 and three attributes; the false is the flag
        /// that NInstance fills from triggerItemChangeEvents.
        /// </summary>
        private static Record NewRecord(string name, string city, string phone)
        {
            Record record = new Record(ClassId, 0);
            record.Attributes.Add(new XmlCommunicator.Attribute("Name", name, false));
            record.Attributes.Add(new XmlCommunicator.Attribute("City", city, false));
            record.Attributes.Add(new XmlCommunicator.Attribute("Phone", phone, false));
            return record;
        }
    }
}
