using System.Collections.Generic;
using System.Data;

namespace XmlCommunicator
{
    public class XMLRunArgs
    {
        #region parametry
        /// <summary>
        /// Pokud je - promenna UserData filtrovana podle parametru SelectName, 
        /// pokud zadna polozka tomuto filtru nevyhovi, pak je vybrana promenna UserData na indexu 0.
        /// </summary>
        public List<DataTable> UserData;

        /// <summary>
        /// vybrane jmeno zdrojove promenne
        /// </summary>
        public string SelectName;

        public int FunctionID;

        /// <summary>
        /// New parameter to specify function by the function name(used with webservice)
        /// </summary>
        public string FunctionName;

        public int ClassID;


        public int FolderID;


        public bool SupressSuccessMsg;

        public bool SupressWarningMsg;

        /// <summary>
        /// Sem se ulozi seznam ID prohlizenych predmetu( neni zde penetracni,.. tedy tato hodnota je prazdna)
        /// </summary>
        public List<int> SubjectID;


        /// <summary>
        /// Pro ulozeni parametru z webservice
        /// </summary>
        public Dictionary<string, object> Parametry;


        public List<Record> StoredParams;

        private List<Record> _records = new List<Record>();
        public List<Record> Records
        {
            get { return _records; }
            set { _records = value; }
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="XMLRunArgs"/> class.
        /// </summary>
        public XMLRunArgs()
        {
            SupressSuccessMsg = true;
            SupressWarningMsg = false;

            Parametry = new Dictionary<string, object>();
            SubjectID = new List<int>();
            StoredParams = new List<Record>();

            UserData = new List<DataTable>();
        }

        /// <summary>
        /// Specifies interval which is XML runner supposed to cover.
        /// </summary>
        /// <param name="functionID">The function ID. </param>
        /// <param name="classnumber">The classnumber.</param>
        public XMLRunArgs(int functionID, int classnumber):this()
        {
            FunctionID = functionID;
            ClassID = classnumber;
        }
    }
}
