/*
 * Produces a PRINT request. XmlPrintArgs gathers the Sablona number, class, printer, target, copy
 * count and the records to print, and XmlPrint copies those values in its constructor. The
 * inherited GetXML then writes the PRINT element with these values as attributes, followed by the
 * records wrapped in a RECORDS element.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Web;
using System.Web.Services;

namespace XmlCommunicator
{
    public class XmlPrint : XmlRequest
    {
        //atributy: 
        private int _Sablona;
        private int _ClassID;
        private string _PrinterName = String.Empty;
        private Print _PrintTo = Print.Printer;
        private int _Copies = 1;

        public int Copies
        {
            get { return _Copies; }

            set { _Copies = value; }
        }
        public int ClassID
        {
            get { return _ClassID; }
            set { _ClassID = value; }
        }
        public int Sablona
        {
            get { return _Sablona; }
            set { _Sablona = value; }
        }
        public Print PrintTo
        {
            get { return _PrintTo; }
            set { _PrintTo = value; }
        }
        public string PrinterName
        {
            get { return _PrinterName; }
            set { _PrinterName = value; }
        }

        internal override string MessageName()
        {
            return "PRINT";
        }

        internal override void WriteMessageAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("CLASSID", _ClassID.ToString());
            // Sablona is sent as the reportId attribute.
            writer.WriteAttributeString("reportId", _Sablona.ToString());
            // printerName is always written, as an empty string when no printer was set.
            writer.WriteAttributeString("printerName", _PrinterName);
            // Any PrintTo value other than Print.Printer is written as file.
            writer.WriteAttributeString("target", PrintTo == Print.Printer ? "printer" : "file");
            writer.WriteAttributeString("copies", _Copies.ToString());
        }

        protected override void WriteRecords(XmlWriter writer)
        {
            writer.WriteStartElement("RECORDS");
            base.WriteRecords(writer);
            // The base method writes each record; the full end tag keeps an empty list as an open
            // and close RECORDS pair.
            writer.WriteFullEndElement();
        }
        public XmlPrint(XmlPrintArgs arg)
        {
            _Sablona = arg.Sablona;
            _ClassID = arg.ClassID;
            _PrinterName = arg.PrinterName;
            _PrintTo = arg.PrintTo;
            _Copies = arg.Copies;
            // The list reference is shared, so records added to the args afterwards also appear in
            // this request.
            Records = arg.Records;
        }

    }

    public class XmlPrintArgs
    {
        private List<Record> _Records;
        private string _PrinterName = String.Empty;
        protected int _ClassID;
        private Print _PrintTo;
        /// <summary>
        /// Defaults to one copy; together with the Printer target set in the constructor, an
        /// untouched args object prints once to the printer, matching the XmlPrint defaults.
        /// </summary>
        private int _Copies = 1;
        private int _Sablona;

        /// <summary>
        /// seznam ID záznamů, pro které se ma tisknout
        /// </summary>
        public List<Record> Records
        {
            get { return _Records; }
            set { _Records = value; }
        }

        /// <summary>
        /// číslo třídy
        /// </summary>
        public int ClassID
        {
            get { return _ClassID; }
            set { _ClassID = value; }
        }

        public string PrinterName
        {
            get { return _PrinterName; }
            set { _PrinterName = value; }
        }

        public Print PrintTo
        {
            get { return _PrintTo; }
            set { _PrintTo = value; }
        }

        public int Copies
        {
            get { return _Copies; }
            set { _Copies = value; }
        }

        public int Sablona
        {
            get { return _Sablona; }
            set { _Sablona = value; }
        }

        public XmlPrintArgs()
        {
            Records = new List<Record>();
            PrintTo = Print.Printer;
        }
        public void AddRecords(int classNumber, IEnumerable<int> records)
        {
            // Each call overwrites ClassID with its class number while it appends records, so
            // after records of several classes are added ClassID holds the last one used.
            _ClassID = classNumber;
            foreach (int record in records)
            {
                // Example: AddRecords(12, new[] {3, 4}) appends two records with class 12 and
                // subject ids 3 and 4.
                Records.Add(new Record(classNumber, record));
            }
        }

    }
}
