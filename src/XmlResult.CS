using System;
using System.Data;
using System.Xml;
using System.Collections;
using System.Text.RegularExpressions;
using System.Globalization;

namespace XmlCommunicator
{
    /// <summary>
    /// Implements interface for processing the XML result
    /// </summary>
    public class XmlResult
    {
        /// <summary>Required state of the auditlog</summary>
        public enum AuditlogState
        {
            /// <summary>Succesful result - default state</summary>
            Success,
            /// <summary>Succesful with warning - means that auditlog has been created and contains at least one warning.</summary>
            SuccessWithWarning,
            /// <summary>Succesful with error - means that auditlog has been created and contains at least one error.</summary>
            SuccessWithError,
            /// <summary>Fail result - means that auditlog has been created and contains at least one error</summary>
            Fail
        }

        private int _AuditlogID;
        private AuditlogState _State;

        /// <summary>
        /// Resulting auditlog in application language
        /// </summary>
        public string AuditlogTextApp
        {
            get
            {
                return _AuditlogTextApp;
            }
        }

        /// <summary>
        /// Resulting auditlog in system language
        /// </summary>
        public string AuditlogTextSys
        {
            get
            {
                return _AuditlogTextSys;
            }
        }

        /// <summary>
        /// Resulting AuditlogID
        /// </summary>
        public int AuditlogID
        {
            get
            {
                return _AuditlogID;
            }
        }

        /// <summary>
        /// Inspection the state of the auditlog. The state is inspected as the next value after the STATE attribute (see state type defenition)
        /// </summary>
        public AuditlogState State
        {
            get
            {
                return _State;
            }
        }

        /// <summary>
        /// Resulting state of the operation
        /// </summary>
        public ResultState STATE
        {
            get
            {
                return _STATE;
            }
        }

        /// <summary>
        /// List of the SUBJECTIDs of resulted records
        /// </summary>
        public ArrayList ResultedRecords
        {
            get
            {
                return _ResultedRecords;
            }
        }

        /// <summary>
        /// List of the SUBJECTIDs which caused the error
        /// </summary>
        public ArrayList Records
        {
            get
            {
                return _Records;
            }
        }

        /// <summary>
        /// Error text -> detailed information about the error (in the application language)
        /// </summary>
        public string FailTextApp
        {
            get
            {
                return _FailTextApp;
            }
        }

        /// <summary>
        /// Error text -> detailed information about the error (in the system language)
        /// </summary>
        public string FailTextSys
        {
            get
            {
                return _FailTextSys;
            }
        }

        public string FailTextAppDetail
        {
            get
            {
                return _FailTextAppDetail;
            }
        }

        public string FailTextSysDetail
        {
            get
            {
                return _FailTextSysDetail;
            }
        }
        /// <summary>
        /// Output params
        /// </summary>
        public DataTable OutputParams { get { return _OutputParams; } }
        /// <summary>
        /// počet řádků output paramů
        /// </summary>
        public string OuputParamsRowCount { get { return _OuputParamsRowCount; } }

        public struct hlaseni
        {
            public string Detail;
            public string message;
        } 
        private DataTable _OutputParams;
        private hlaseni _Messages;
        public hlaseni Messages { get { return _Messages; }}    

        /// <summary>
        /// Raw XML of the result
        /// </summary>
        public string RawXML { get { return _RawXML; } }

        private string _AuditlogTextApp = "";
        private string _AuditlogTextSys = "";
        private ArrayList _ResultedRecords = new ArrayList();
        private ArrayList _Records = new ArrayList();

        private string _FailTextApp = "";
        private string _FailTextSys = "";
        private string _RawXML;
        private string _FailTextAppDetail = "";
        private string _FailTextSysDetail = "";

        /// <summary>Resulting state of the operation</summary>		
        public enum ResultState
        {
            /// <summary>Operation was succesfull</summary>
            SUCCESS,
            /// <summary>Fault of the operation</summary>
            FAIL
        }

        private ResultState _STATE;
  
        private string _OuputParamsRowCount = string.Empty;

        public XmlResult(XmlElement mainElement)
        {
            _XmlResult(mainElement);
        }

        public XmlResult(string xml)
        {
            _RawXML = xml;
            if (!string.IsNullOrEmpty(_RawXML))
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(_RawXML);
                _XmlResult(doc.DocumentElement);
            }  
        }

        private void _XmlResult(XmlElement mainElement)
        {
            string level = "";

            switch (mainElement.GetAttribute("STATE"))
            {
                case "SUCCESS":
                    _STATE = ResultState.SUCCESS;
                    break;
                case "FAIL":
                    _STATE = ResultState.FAIL;
                    break;
                default:
                    _STATE = ResultState.FAIL;
                    break;
            }

            XmlNodeList ResultedRecordsElements = mainElement.GetElementsByTagName("RESULTEDRECORDS");

            if (ResultedRecordsElements.Count > 0)
            {
                XmlElement ResultedRecordsElement = (XmlElement)ResultedRecordsElements[0];

                foreach (XmlElement ResultedRecord in ResultedRecordsElement.GetElementsByTagName("RECORD"))
                {
                    _ResultedRecords.Add(ResultedRecord.GetAttribute("SUBJECTID"));
                }
            }
            else if (mainElement.Name != "RUNRESULT")
            {
                foreach (XmlElement ResultedRecord in mainElement.GetElementsByTagName("RECORD"))
                {
                    _ResultedRecords.Add(ResultedRecord.GetAttribute("SUBJECTID"));
                }
            }

            XmlNodeList OutputParamsElements = mainElement.GetElementsByTagName("OUTPUTPARAMS");
            if (OutputParamsElements.Count > 0)
                _FillOutputParams(OutputParamsElements);



            XmlNodeList DetailElements = mainElement.GetElementsByTagName("DETAIL");

            if (DetailElements.Count > 0)
            {
                foreach (XmlElement DetailElement in DetailElements)
                {
                    level = DetailElement.GetAttribute("LEVEL");
                    if (level == "APPLICATION")
                        _FailTextApp += DetailElement.GetAttribute("errorMessage") + "\r\n";
                    else
                        _FailTextSys += DetailElement.GetAttribute("errorMessage") + "\r\n";

                    foreach (XmlElement SubElem in DetailElement.ChildNodes)
                    {
                        if (SubElem.Name == "TEXT" && level == "APPLICATION")
                            _FailTextAppDetail += SubElem.InnerText + "\r\n";
                        else if (SubElem.Name == "TEXT" && level == "SYSTEM")
                            _FailTextSysDetail += SubElem.InnerText + "\r\n";

                    
                        if (SubElem.Name == "RECORD")
                            _Records.Add(SubElem.GetAttribute("SUBJECTID"));
                    }
                }
            }

            XmlNodeList AuditlogElements = mainElement.GetElementsByTagName("auditlog");
            if (AuditlogElements.Count > 0)
            {
                XmlElement AuditlogElement = (XmlElement)AuditlogElements[0];
                switch (AuditlogElement.GetAttribute("state"))
                {
                    case "success":
                        this._State = AuditlogState.Success;
                        break;
                    case "successWithWarning":
                        this._State = AuditlogState.SuccessWithWarning;
                        break;
                    case "successWithError":
                        this._State = AuditlogState.SuccessWithError;
                        break;
                    case "fail":
                        this._State = AuditlogState.Fail;
                        break;
                    case "failure":
                        this._State = AuditlogState.Fail;
                        break;												
                }              

                this._AuditlogID = Convert.ToInt32(AuditlogElement.GetAttribute("id"));

                foreach (XmlElement EntryElement in AuditlogElement.GetElementsByTagName("entry"))
                {
                    level = EntryElement.GetAttribute("level");
                    string severity = EntryElement.GetAttribute("severity");
                    foreach (XmlNode SubElement in EntryElement.ChildNodes)
                    {
                        if (SubElement.Name == "text" && level == "application")
                            this._AuditlogTextApp += "(" + severity + ") " + SubElement.InnerText + "\r\n";
                        else if (SubElement.Name == "text" && level == "system")
                            this._AuditlogTextSys += "(" + severity + ") " + SubElement.InnerText + "\r\n";
                    }
                }

            }
            Warning_Error_Message(this, out _Messages);
        }
        /// <summary>
        /// Výplň datatable OutputParams
        /// </summary>
        /// <exception cref="XmlCommunicator.UnsuccessfulXmlDataException">
        /// Nepodařilo se převést XML do DataTable.
        /// </exception>
        private void _FillOutputParams(XmlNodeList xnl)
        {
            try
            {
                if (xnl.Count > 0)
                {

                    XmlNodeList ds = ((XmlElement)xnl[0]).GetElementsByTagName("Datastore");
                    if (ds.Count > 0)
                    {
                        string name = ((XmlElement)ds[0]).GetAttribute("TableName");
                        string[] arrName = name.Split(new char[] { '#' });
                        _OutputParams = new DataTable(arrName[0]);
                        if (arrName.Length > 1)
                            _OuputParamsRowCount = arrName[1];
                        XmlNodeList def = ((XmlElement)ds[0]).GetElementsByTagName("Definition");
                        if (def.Count > 0)
                        {
                            XmlNodeList cols = ((XmlElement)def[0]).GetElementsByTagName("Columns");
                            if (cols.Count > 0)
                            {
                                XmlNodeList col = ((XmlElement)cols[0]).GetElementsByTagName("Column");
                                foreach (XmlElement column in col)
                                {

                                    string colName = column.GetAttribute("Name");
                                    string colDataType = column.GetAttribute("DataType");

                                    if (!string.IsNullOrEmpty(colName) && !string.IsNullOrEmpty(colDataType))
                                    {
                                        _OutputParams.Columns.Add(colName, XmlCommunicator.XmlDataTypeNameInverse(colDataType));
                                    }
                                    else
                                        throw new XmlCommunicator.UnsuccessfulXmlDataException("Chyba při zpracování výstupních parametrů XML zprávy.",
                                        "Definice columnu neobsahuje název nebo datový typ.", null);
                                }
                            }
                        }

                        XmlNodeList data = ((XmlElement)ds[0]).GetElementsByTagName("DataRows");
                        if (data.Count > 0)
                        {
                            XmlNodeList dataRow = ((XmlElement)data[0]).GetElementsByTagName("DataRow");
                            foreach (XmlElement row in dataRow)
                            {
                                DataRow dr = OutputParams.NewRow();
                                foreach (DataColumn drCol in OutputParams.Columns)
                                {
                                    XmlNodeList item = row.GetElementsByTagName(drCol.ColumnName);
                                    if (item.Count > 0)
                                    {
                                        XmlElement itemEl = (XmlElement)item[0];
                                        if ((itemEl.GetAttribute("IsNull") != "True"))
                                        {
                                            if ((drCol.DataType == typeof(byte[])))
                                                dr[drCol.ColumnName] = Convert.FromBase64String(itemEl.InnerText);
                                            else
                                                dr[drCol.ColumnName] = Convert.ChangeType(itemEl.InnerText, drCol.DataType, CultureInfo.InvariantCulture);
                                        }
                                    }                                  
                                }
                                _OutputParams.Rows.Add(dr);
                            }
                        }

                        foreach (DataColumn drCol in _OutputParams.Columns)
                        {
                            drCol.ColumnName = System.Xml.XmlConvert.DecodeName(drCol.ColumnName);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                throw new XmlCommunicator.UnsuccessfulXmlDataException("Chyba při zpracování výstupních parametrů XML zprávy.",
                    e.Message, e);
            }
        }
        public bool IsNotEmpty(string message)
        {
            if (string.IsNullOrEmpty(message)) return false;
            Regex rx = new Regex(@".*\w+.*");
            return rx.IsMatch(message);
        }

        private void Warning_Error_Message(XmlResult result, out hlaseni msg)
        {
            msg.message = msg.Detail = string.Empty;
            if (result.State != AuditlogState.Success)
            {
               
                MatchCollection CollectionInfoTypes = System.Text.RegularExpressions.Regex.Matches(result.AuditlogTextApp, "(\\(error\\))|(\\(info\\))|(\\(warning\\))");// vrati (...)(...)(...)
                if (CollectionInfoTypes.Count > 0)
                {
                    string CollectionErrors = "";
                    string CollectionWarnings = "";
                    for (int i = 0; i < CollectionInfoTypes.Count; i++)
                    {
                        if (CollectionInfoTypes[i].Value.Equals("(error)") || CollectionInfoTypes[i].Value.Equals("(warning)")) 
                        {
                            int positionStart = CollectionInfoTypes[i].Index + CollectionInfoTypes[i].Value.Length;
                            int positionStop = (i + 1 < CollectionInfoTypes.Count) ? CollectionInfoTypes[i + 1].Index : result.AuditlogTextApp.Length;
                            if (CollectionInfoTypes[i].Value.Equals("(error)"))
                            {
                                CollectionErrors += result.AuditlogTextApp.Substring(positionStart, positionStop - positionStart);
                            }
                            else
                            {
                                CollectionWarnings += result.AuditlogTextApp.Substring(positionStart, positionStop - positionStart);
                            }
                        }
                    }
                    msg.message = CollectionErrors + CollectionWarnings;
                }
                msg.Detail = result.AuditlogTextApp + "\r\n" + result.AuditlogTextSys;
             }
            
            if (!result.IsNotEmpty(msg.message) && result._STATE == XmlResult.ResultState.FAIL)
            {
                if (result.IsNotEmpty(result.FailTextApp)) msg.message = result.FailTextApp;
                else if (result.IsNotEmpty(result.FailTextAppDetail)) msg.message = result.FailTextAppDetail;
                else if (result.IsNotEmpty(result.FailTextSys)) msg.message = result.FailTextSys;
                else if (result.IsNotEmpty(result.FailTextSysDetail)) msg.message = result.FailTextSysDetail;
                msg.Detail = result.FailTextAppDetail + "\r\n" + result.FailTextSysDetail;
            }
        }
    }
}
