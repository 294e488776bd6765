using System;
using System.Data;
using System.Collections.Generic;
using System.Xml;
namespace XmlCommunicator
{
    /// <summary>
    /// XmlRun
    /// </summary>
    /// <remarks>
    /// stores all that is needed for making &lt;RUN&gt; element
    /// </remarks>
    /// <example>
    /// XmlRun run = new XmlRun();
    /// run.ClassID = 1;
    /// run.FunctionID = 2;
    /// run.Records.Add(new Record(1, 7));
    /// run.USERDATA.Add(dataTable);
    /// run.Params.Add("param","value");
    /// </example>
    public sealed class XmlRun : XmlRequest
    {
        private int _FolderID; //"Folder" detail
        private Int32 _ClassID;
        private List<DataTable> _Userdata;
        private List<Record> _StoredParams = new List<Record>();
        private Dictionary<string, object> _Params = new Dictionary<string, object>();
        private string _FunctionName;
        private int _FunctionID;

    
        /// <summary>The function ClassID</summary>
        public Int32 ClassID
        {
            get
            {
                return this._ClassID;
            }
            set
            {
                this._ClassID = value;
            }
        }

        /// <summary>Constructor</summary>
        public XmlRun()
        {
            this._Userdata = new List<DataTable>();
        }

        /// <summary>Constructor</summary>
        public XmlRun(XMLRunArgs args)
            : this()
        {
            this._ClassID = args.ClassID;
            this._FolderID = args.FolderID;
            this._FunctionID = args.FunctionID;
            this._FunctionName = args.FunctionName;
            this._Params = args.Parametry;
            this._StoredParams = args.StoredParams;
            if (args.UserData.Count > 0)
            {
                List<DataTable> selected = string.IsNullOrEmpty(args.SelectName) ? args.UserData
                    : args.UserData.FindAll(delegate(DataTable dt) { return dt.TableName == args.SelectName; });
                this._Userdata.AddRange(selected.Count > 0 ? selected : args.UserData.GetRange(0, 1));
            }
            foreach (int SubjectID in args.SubjectID)
            {
                this.Records.Add(new Record(args.ClassID, SubjectID));
            }
            if (args.Records.Count > 0)
                Records.AddRange(args.Records);
        }

        /// <summary>Input which sets user data </summary>
        public List<DataTable> USERDATA
        {
            get
            {
                return this._Userdata;
            }
            set
            {
                this._Userdata = value;
            }
        }

        /// <summary>nazev operace</summary>
        public string FunctionName
        {
            get
            {
                return _FunctionName;
            }
            set
            {
                _FunctionName = value;
            }
        }

        public List<Record> StoredParams
        {
            get
            {
                return this._StoredParams;
            }
            set
            {
                this._StoredParams = value;
            }
        }

        /// <summary>Input parrems</summary>
        public Dictionary<string, object> Params
        {
            get
            {
                return this._Params;
            }
            set
            {
                this._Params = value;
            }
        }

        /// <summary>Input FolderID</summary>
        public int FolderID
        {
            get
            {
                return this._FolderID;
            }
            set
            {
                this._FolderID = value;
            }
        }

        /// <summary>Input FunctionID</summary>
        public Int32 FunctionID
        {
            get
            {
                return this._FunctionID;
            }
            set
            {
                this._FunctionID = value;
            }
        }

        

        internal override void WriteMessageAttributes(XmlWriter writer)
        {
            writer.WriteAttributeString("CLASSID", _ClassID.ToString());
            if (_FolderID > 0)
                writer.WriteAttributeString("FOLDERID", _FolderID.ToString());
            if (_FunctionID > 0)
                writer.WriteAttributeString("FUNCTIONID", _FunctionID.ToString());
            if (!string.IsNullOrEmpty(_FunctionName))
                writer.WriteAttributeString("FUNCTIONNAME", _FunctionName);
            if (_Params.Count > 0)
            {
                string value;
                foreach (string key in Params.Keys)
                {
                    value = _Params[key].ToString();
                    if (_Params[key].GetType() == typeof(decimal))
                        value=value.Replace(",", ".");
                    writer.WriteAttributeString(key, value);
                }
            }

            if (_Userdata.Count > 0)
            {
                writer.WriteStartElement("USERDATA");
                writer.WriteStartElement("Datastores");
                foreach (DataTable dt in _Userdata)
                {
                    if (dt != null && dt.Rows.Count > 0)
                    {
                        writer.WriteStartElement("Datastore");
                        writer.WriteAttributeString("TableName", dt.TableName);
                        writer.WriteStartElement("Definition");
                        writer.WriteStartElement("Columns");
                        foreach (DataColumn dtc in dt.Columns)
                        {
                            writer.WriteStartElement("Column");

                            writer.WriteAttributeString("Name", dtc.ColumnName);
                            writer.WriteAttributeString("DataType", XmlCommunicator.XmlDataTypeName(dtc.DataType));

                            writer.WriteEndElement();
                        }
                        writer.WriteFullEndElement();
                        writer.WriteFullEndElement();
                        writer.WriteStartElement("DataRows");
                        foreach (DataRow dr in dt.Rows)
                        {
                            writer.WriteStartElement("DataRow");
                            foreach (DataColumn dtc in dr.Table.Columns)
                            {
                                if (dr.IsNull(dtc.ColumnName)) continue;
                                string cellText;
                                if (dtc.DataType == typeof(DateTime) || (dtc.DataType == typeof(object) && dr[dtc.ColumnName].GetType() == typeof(DateTime)))
                                    cellText = ((DateTime)dr[dtc.ColumnName]).ToString("yyyy-MM-dd HH:mm:ss");
                                else if (dtc.DataType == typeof(Decimal) || (dtc.DataType == typeof(object) && dr[dtc.ColumnName].GetType() == typeof(Decimal)))
                                   cellText= ((Decimal)dr[dtc.ColumnName]).ToString().Replace(",", ".");
                                else if (dtc.DataType == typeof(System.Data.SqlTypes.SqlDateTime))
                                    cellText = ((System.Data.SqlTypes.SqlDateTime)dr[dtc.ColumnName]).Value.ToString("yyyy-MM-dd HH:mm:ss");
                                else if (dtc.DataType == typeof(System.Data.SqlTypes.SqlDecimal))
                                    cellText = ((System.Data.SqlTypes.SqlDecimal)dr[dtc.ColumnName]).Value.ToString().Replace(",", ".");
                                else if (dtc.DataType == typeof(byte[]))
                                    cellText = Convert.ToBase64String((byte[])dr[dtc.ColumnName]);
                                else
                                    cellText = dr[dtc.ColumnName].ToString();
                                writer.WriteStartElement(dtc.ColumnName);
                                writer.WriteString(CleanInvalidXmlChars(cellText));
                                writer.WriteFullEndElement();
                                
                            }
                             writer.WriteFullEndElement();
                        }
                        writer.WriteFullEndElement();
                        writer.WriteFullEndElement();
                    }
                }
                writer.WriteFullEndElement();
                writer.WriteFullEndElement();
            }
            if (_StoredParams != null && _StoredParams.Count > 0)
            {
                writer.WriteStartElement("storedParams");
                foreach (Record record in _StoredParams)
                {
                    record.WriteRecord(writer);
                }
                writer.WriteFullEndElement();
            }
        }


        internal override string MessageName()
        {
            return "RUN";
        }
    }
}
