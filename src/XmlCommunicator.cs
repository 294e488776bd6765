/*
 * Connects to a SOAP session service and an info service, and builds the XML sent through them.
 * XmlConnector finds the active server through data.asmx, logs on to get a session token, and
 * sends XML requests with ProcessXml. It reconnects when the token is missing or the reply reports
 * an expired session. One static domain and credential set is shared by every connector and copied
 * onto the proxy before each call. An optional timer logs off an idle session, and KeepAlive,
 * ProcessXml and reconnecting restart its count. MyXmlReader turns a reply with an inline XSD
 * schema into a DataTable, and XmlCommunicator builds request elements and converts values.
 */
using System;
using System.IO;
using System.Net;
using System.Web;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.Data;
using System.Data.SqlTypes;
using System.Globalization;
using System.Xml;
using System.ComponentModel;
using XmlCommunicator.WsData;

namespace XmlCommunicator
{
    /// <summary>
    /// Each instance holds one session. _Url is the entry address used to find the active server,
    /// and _ServiceGate is the proxy, which points at the active server's servicegate.asmx once
    /// _Reconnect has run. _SessionToken is passed with every call.
    /// </summary>
    [DesignerCategory("Code")]
    public class XmlConnector
    {
        #region Declarations

        private string _Url;
        private string _Profile;
        private string _Login;
        private string _Password;
        private string _Language;
        /// <summary>
        /// Static, so one default domain applies to all connectors and to the static methods.
        /// </summary>
        static private string _config_domain;
        /// <summary>
        /// Static and shared by every instance and static method; each call copies it onto its
        /// proxy just before sending, so later changes apply to the next call.
        /// </summary>
        static private ICredentials _Credentials;

        /// <summary>
        /// Null whenever no idle timeout is active; created with a 5000 ms period, so 12 ticks make
        /// one minute.
        /// </summary>
        private System.Threading.Timer _Timer;
	    private System.Threading.TimerCallback _Callback;
	    /// <summary>
	    /// Counts 5-second ticks since the last KeepAlive, ProcessXml or reconnect; the timer logs
	    /// off when it reaches minutes times 12.
	    /// </summary>
	    private ulong _TimerTicks = 0;

        private string _SessionToken;
        private WsServiceGate.ServiceGate _ServiceGate;
        #endregion

        #region Consts & Enums

        /// <summary>
        /// Idle minutes before automatic log-off; zero or less means no timer.
        /// </summary>
        private int _CasOdpojeniMin = 0;

        /// <summary>
        /// Returned by AuthenticationState from the static domain and credentials.
        /// </summary>
        public enum Authentication
        {
            None,
            Logged,
            NotLogged
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets login profile
        /// </summary>
        public string Profile
        {
            get { return _Profile; }
        }

        /// <summary>
        /// Gets or sets keep alive time (minutes).
        /// </summary>
        public int CasOdpojeni
        {
            get { return _CasOdpojeniMin; }
            // Starts the timer only when the value turns positive and none exists, and disposes it
            // when the value drops to zero or below. Changing a positive value while the timer
            // runs keeps the timer and only moves the threshold, for example from 36 to 60 ticks
            // when going from 3 to 5 minutes.
            set {
                _CasOdpojeniMin = value;
                if (_CasOdpojeniMin > 0 && _Timer == null)
                    _Timer = new System.Threading.Timer(_Callback, null, 0, 5000);
                else if (_CasOdpojeniMin <= 0 && _Timer != null)
                {
                    _Timer.Dispose();
                    _Timer = null;
                }
            }
        }

        /// <summary>
        /// Gets Session token
        /// </summary>
        public string SessionToken
        {
            get { return _SessionToken; }
        }

        /// <summary>
        /// Gets URL of active server
        /// </summary>
        public string ActiveServer
        {
            // After _Reconnect this ends with "/servicegate.asmx"; before that it is the proxy's
            // own default or the activeServer given to the constructor.
            get { return _ServiceGate.Url; }
        }
        #endregion

        #region Public constructors and methods

        /// <summary>
        /// Creates instance of XmlConnector.
        /// </summary>
        /// <param name="url">Web service url.</param>
        /// <param name="profile">Profile.</param>
        /// <param name="login">Login.</param>
        /// <param name="password">Password.</param>
        public XmlConnector(string url, string profile, string login, string password)
        {
            // Logs on in language "CZ" with no stored server or token, so the first Connect or
            // ProcessXml performs a full logon.
            InitializeConnector(url, profile, login, password, "CZ", null, null);
        }

        /// <summary>
        /// Creates instance of XmlConnector.
        /// </summary>
        /// <param name="url">Web service url.</param>
        /// <param name="profile">Profile.</param>
        /// <param name="login">Login.</param>
        /// <param name="password">Password.</param>
        /// <param name="language">Language of logon (CZ,SK,EN,DE)</param>
        public XmlConnector(string url, string profile, string login, string password, string language)
        {
            InitializeConnector(url, profile, login, password, language, null, null);
        }

        /// <summary>
        /// Creates instance of XmlConnector.
        /// </summary>
        /// <param name="url">Web service url.</param>
        /// <param name="profile">Profile.</param>
        /// <param name="login">Login.</param>
        /// <param name="password">Password.</param>
        /// <param name="cas_odpojeni">Keep alive time (minutes).</param>
        public XmlConnector(string url, string profile, string login, string password, int cas_odpojeni)
            : this(url, profile, login, password)
        {
            // Only stores the minutes; the timer is created when _Reconnect succeeds and sees a
            // positive value.
            _CasOdpojeniMin = cas_odpojeni;
        }

        /// <summary>
        /// Creates instance of XmlConnector.
        /// </summary>
        /// <param name="url">Web service url.</param>
        /// <param name="profile">Profile.</param>
        /// <param name="login">Login.</param>
        /// <param name="password">Password.</param>
        /// <param name="activeServer">Active server URL</param>
        /// <param name="sessionToken">Session token</param>
        public XmlConnector(string url, string profile, string login, string password, string activeServer, string sessionToken)
        {
            // Lets a caller reuse an existing session: with a server and token set, Connect skips
            // logon when KeepAlive accepts the token.
            InitializeConnector(url, profile, login, password, "CZ", activeServer, sessionToken);
        }

        /// <summary>
        /// Creates instance of XmlConnector.
        /// </summary>
        /// <param name="url">Web service url.</param>
        /// <param name="profile">Profile.</param>
        /// <param name="login">Login.</param>
        /// <param name="password">Password.</param>
        /// <param name="language">Language of logon (CZ,SK,EN,DE)</param>
        /// <param name="activeServer">Active server URL</param>
        /// <param name="sessionToken">Session token</param>
        public XmlConnector(string url, string profile, string login, string password, string language, string activeServer, string sessionToken)
        {
            InitializeConnector(url, profile, login, password, language, activeServer, sessionToken);
        }

        /// <summary>
        /// Shared setup for every constructor. The proxy URL is replaced only when activeServer is
        /// non-empty. The timer callback is built here, but no timer starts yet.
        /// </summary>
        private void InitializeConnector(string url, string profile, string login, string password, string language, string activeServer, string sessionToken)
        {
            _SessionToken = sessionToken;
            _Url = url;
            _Profile = profile;
            _ServiceGate = new WsServiceGate.ServiceGate();            
            if (!string.IsNullOrEmpty(activeServer))
                _ServiceGate.Url = activeServer;

            // When shared network credentials are already in place, login and password are stored
            // empty, so a later LogOn sends empty strings instead of the given account.
            if (AuthenticationState == Authentication.Logged)
            {
                this._Login = this._Password = this._Language = string.Empty;
            }
            else
            {
                this._Login = login;
                this._Password = password;
            }
            // The language is always taken from the argument, in both branches.
            this._Language = language;

            _ServiceGate.Credentials = _Credentials;
            // 600000 ms, ten minutes per call.
            _ServiceGate.Timeout = 600000;

            _Callback = new System.Threading.TimerCallback(_Timer_Tick);
        }

        /// <summary>
        /// Připojí se k Retrievelu. Pokud je nastaven SessionToken a test spojení je v pořádku, připojovací údaje (přihlašovací jméno, heslo) se ignorují.
        /// V opačném případě se připojuje na zadané údaje.
        /// </summary>
        /// <remarks>V případě chyby vyvolá výjimku XmlCommunicator.XmlConnectorException</remarks>
        public void Connect()
        {
            //testujeme, zda je Session token v pořádku
            if (string.IsNullOrEmpty(_SessionToken) || _KeepAlive()==0)
                _Reconnect();
        }

        /// <summary>
        /// Vynuceně se znovu připojí k Retrievelu. Pokud je nastaven SessionToken, odpojí se ze starého spojení,
        /// a připojí se pomocí všech údajů co má nastaveny (přihlašovací jméno, heslo, SessionToken)
        /// </summary>
        /// <remarks>V případě chyby vyvolá výjimku XmlCommunicator.XmlConnectorException</remarks>
        public void Reconnect()
        {
            // Always goes through the full path: log off any current token, resolve the active
            // server again and log on.
            _Reconnect();
        }

        /// <summary>
        /// Odpojí se od Retrievelu
        /// </summary>
        /// <remarks>V případě chyby vyvolá XmlCommunicator.XmlConnectorException</remarks>
        public void Disconnect()
        {
            // Does nothing without a proxy URL and a token.
            if (!string.IsNullOrEmpty(_ServiceGate.Url) && !string.IsNullOrEmpty(_SessionToken))
            {
                    try
                    {
                        _ServiceGate.Credentials = _Credentials;
                        _ServiceGate.LogOff(_SessionToken);
                        // The token and timer are cleared only after LogOff returns; if LogOff
                        // throws, the token stays set and the exception is wrapped.
                        _SessionToken = null;
                        if (_Timer != null)
                        {
                            _Timer.Dispose();
                            _Timer = null;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new XmlConnectorException(ex.Message, ex);
                    }
            }
        }

        /// <summary>
        /// Prodlužuje životnost přihlášení.
        /// </summary>
        /// <returns>Nový počet minut do expirace, v případě chybové odpovědi "0".</returns>
        public string KeepAlive()
        {
            // Returns the minutes left as text, "0" for an error reply.
            return _KeepAlive().ToString();
        }

        /// <summary>
        /// Shared by KeepAlive and Connect. A reply starting "ERROR:" gives 0, so Connect
        /// reconnects, while a failed call throws. For example, "20" gives 20.
        /// </summary>
        private int _KeepAlive()
        {
            int ret = 0;
            try
            {
                _ServiceGate.Credentials = _Credentials;
                string keepAliveResult = _ServiceGate.KeepAlive(_SessionToken);
                if (!keepAliveResult.StartsWith("ERROR:"))
                    ret = Convert.ToInt32(keepAliveResult);
            }
            catch (Exception ex)
            {
                throw new XmlConnectorException(ex.Message, ex);
            }
            finally
            {
                // Restarts the idle count even when the call failed.
                _TimerTicks = 0; 
            }
            return ret;
        }

        /// <summary>
        /// Přihlásí uživatele pomocí zadaného profilu
        /// </summary>
        /// <param name="profile">Login profile</param>
        /// <param name="username">User name</param>
        /// <param name="password">Password</param>
        /// <param name="language">Language</param>
        /// <param name="options">Level 1 photo over Terminal Service = "TSVIEWER"</param>
        public string LogOn(string profile, string username, string password, string language, string options)
        {
            // Returns the raw reply; it may hold several comma-separated parts, and _Reconnect
            // keeps only the first.
            try
            {
                _ServiceGate.Credentials = _Credentials;
                return _ServiceGate.LogOn(profile, username, password, language, options);
            }
            catch (Exception ex)
            {
                throw new XmlConnectorException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Metoda ProcessXml služby Servicegate
        /// </summary>
        /// <param name="inputXml">Xml požadavek serveru DMS Vento Retrievel</param>
        /// <returns>Xml výsledek.</returns>
        /// <remarks>V případě chyby vyvolá výjimku XmlCommunicator.XmlConnectorException</remarks>
        public string ProcessXml(string inputXml)
        {
            // Returns the server's reply text unchanged; errors reported inside the reply are not
            // turned into exceptions here.
            string ret = string.Empty;
            try
            {
                // Without an active server or token, a full logon is done first, so ProcessXml can
                // be the first call on a new connector.
                if (string.IsNullOrEmpty(_ServiceGate.Url) || string.IsNullOrEmpty(_SessionToken))
                    _Reconnect();

                _ServiceGate.Credentials = _Credentials;
                ret = _ServiceGate.ProcessXml(_SessionToken, inputXml);
                //znovu se připojit, pokud session vyprší před dokončením requestu
                if (ret.IndexOf("ERROR: ServerToClientData is null. Session") >= 0)
                {
                    // One retry with a fresh session; the second reply is returned as is, even if
                    // it reports the same error.
                    _Reconnect();
                    ret = _ServiceGate.ProcessXml(_SessionToken, inputXml);
                }
            }
            catch (XmlConnectorException)
            {
                // Rethrown untouched, because wrapping again would add the message prefix twice.
                throw;
            }
            catch (Exception ex)
            {
                throw new XmlConnectorException(ex.Message, ex);
            }
            finally
            {
                // Every request restarts the idle count, so the timer logs off only after the
                // given minutes without requests.
                _TimerTicks = 0; 
            }
            return ret;
        }

        /// <summary>
        /// Odpojí zadané Retrievel session. Používá se pro uvolnění session pouze s sessionToken a bez logonu.
        /// </summary>
        /// <param name="url">SessionServer URL.</param>
        /// <param name="sessionToken">Session token.</param>
        /// <remarks>V případě chyby vyvolá výjimku XmlCommunicator.XmlConnectorException</remarks>
        public static void DisconnectSession(string url, string sessionToken)
        {
            // Uses a new proxy and no instance state, only the static credentials, so it can end a
            // session known only by its token.
            try
            {
                WsServiceGate.ServiceGate sg = new WsServiceGate.ServiceGate();
                sg.Credentials = _Credentials;
                sg.Url = url;
                sg.LogOff(sessionToken);
            }
            catch (Exception ex)
            {
                throw new XmlConnectorException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Gets active server url.
        /// </summary>
        /// <param name="url">Web service url.</param>
        /// <returns>Active server url.</returns>
        public static string GetActiveServer(string url)
        {
            try
            {
                //složení URL pro data.asmx
                string dataURL = url;
                // A URL ending in "/app" or "/app/" becomes ".../app/data.asmx"; one already
                // ending in "data.asmx" is used unchanged.
                if (!dataURL.EndsWith("data.asmx"))
                {
                    if (!dataURL.EndsWith("/"))
                        dataURL += "/";
                    dataURL += "data.asmx";
                }
                //přihlášení na info web službu
                Data d = new WsData.Data();
                d.Credentials = _Credentials;
                d.Url = dataURL;
                
                // A null reply or one starting "ERROR:" is an error; an empty reply means no
                // redirect.
                string ret = d.GetInfo("GETREDIRECTINFO", "");
                if (ret == null || ret.StartsWith("ERROR:"))
                {
                    throw new XmlConnectorException(string.Format("Chyba GETREDIRECTINFO na adrese {0}: {1}",
                                    dataURL, ret), null);
                }
                // With no redirect, the active server is the data URL without its last segment, so
                // ".../app/data.asmx" gives ".../app".
                if (ret == "")
                    ret = dataURL.Remove(dataURL.LastIndexOf('/'));

                return ret;
            }
            catch (Exception ex)
            {
                throw new XmlConnectorException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Gets available login profiles.
        /// </summary>
        /// <param name="activeServerUrl">Active server url.</param>
        /// <returns>Array of login profiles.</returns>
        public static string[] GetProfiles(string activeServerUrl)
        {
            try
            {
                string dataURL;
                // Only "/data.asmx" counts as already complete. When the URL ends with "/",
                // activeServerUrl is also reassigned, so the error message then shows the full
                // data URL.
                if (!activeServerUrl.EndsWith("/data.asmx"))
                    if (!activeServerUrl.EndsWith("/"))
                        dataURL = activeServerUrl + "/data.asmx";
                    else
                        dataURL = activeServerUrl = activeServerUrl + "data.asmx";
                else
                    dataURL = activeServerUrl;
                //přihlášení na info web službu
                Data d = new WsData.Data();
                d.Credentials = _Credentials;
                d.Url = dataURL;

                string ret = d.GetInfo("GETPROFILES", "delimiter=;");
                if (ret == null || ret.StartsWith("ERROR:"))
                {
                    throw new XmlConnectorException(string.Format("Chyba GETPROFILES na adrese {0}: {1}", 
                                    activeServerUrl, ret), null);
                }

                // An empty reply gives an array holding one empty string.
                return ret.Split(';');
            }
            catch (Exception ex)
            {
                throw new XmlConnectorException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Creates credentials
        /// </summary>
        /// <param name="login">Username</param>
        /// <param name="heslo">Password</param>
        /// <param name="domain">Domain</param>
        public static void CreateCredential(string login, string heslo, string domain)
        {
            // Setting Domain first matters: its setter can clear the credentials, so doing it
            // after creating them would discard them when the domain changes.
            _Credentials = null;
            Domain = domain;
                _Credentials = new System.Net.NetworkCredential(login, heslo, Domain);
        }

        /// <summary>
        /// Gets or sets default Domain.
        /// </summary>
        public static string Domain
        {
            // Setting the same non-empty domain again keeps the current credentials; a different
            // or empty domain clears them, so AuthenticationState drops to NotLogged or None.
            get { return _config_domain; }
            set
            {
                //odstranit pouze pokud znovu nastavili jinou default domain, jinak se používají staré credentials platné pro požadavek
                if (string.IsNullOrEmpty(value) || _config_domain != value)
                {
                    _Credentials = null;
                }
                _config_domain = value;
            }
        }

        /// <summary>
        /// Resets credentials
        /// </summary>
        public static void ResetCredential()
        {
            _Credentials = null;
        }

        /// <summary>
        /// Gets if this computer have any credentials. Without autentification requests are not send.
        /// </summary>
        public static Authentication AuthenticationState
        {
            get
            {
                // The domain is checked first, so credentials created with an empty domain still
                // give None. CreateCredential with domain "" stores "" and then creates
                // credentials, and the state remains None.
                if (string.IsNullOrEmpty(Domain))
                    return Authentication.None;
                else if (_Credentials == null)
                    return Authentication.NotLogged;

                return Authentication.Logged;
            }
        }

        /// <summary>
        /// Gets informations about current credentials.
        /// </summary>
        public static ICredentials Credentials
        {
            get
            {
                // Returns the shared credential object that every proxy call uses.
                return _Credentials;
            }
        }
        #endregion

        #region Exceptions

        /// <summary>
        /// Vyjímka komunikace s Retrievelem.
        /// </summary>
        /// <remarks>Pokud není navázáno připojení, nebo jsou zadány nesprávné přihlašovací oprávnění.</remarks>
		public class XmlConnectorException : ApplicationException
		{
			/// <summary>
			/// Every message gets the same Czech prefix ahead of the given text.
			/// </summary>
			public XmlConnectorException(string text, Exception innerException) :
				base("Chyba připojení k webové službě: " + text, innerException)
			{
			}
		}
        #endregion

        /// <summary>
        /// Resolves the active server, ends any old session, logs on, and stores the new token.
        /// </summary>
        private void _Reconnect()
        {
            // Called before the try, so its XmlConnectorException reaches the caller without
            // further wrapping.
            string urlActiveServer = GetActiveServer(_Url);
            try
            {
                //nejdřív se v případě potřeby odpojit, pokud nastavena session token
                if (!string.IsNullOrEmpty(_SessionToken))
                    Disconnect();
                //přihlášení
                _ServiceGate.Url = urlActiveServer + @"/servicegate.asmx";
                string sessionToken = LogOn(_Profile, _Login, _Password, _Language, "");
                // Keeps the text before the first comma, so a reply "abc,def" stores token "abc".
                sessionToken = sessionToken.Split(new char[] { ',' })[0];
                // An empty token or an "ERROR:" reply raises an exception with the server text and
                // leaves the previous token unchanged. If Disconnect ran just before, that token
                // is already null.
                if (string.IsNullOrEmpty(sessionToken) || sessionToken.StartsWith("ERROR:"))
                {
                    throw new XmlConnectorException("Chyba přihlášení: " + sessionToken, null);
                }
                _SessionToken = sessionToken;
                // The idle timer starts here when minutes are positive, which is how a value given
                // only to the constructor takes effect.
                if (_Timer == null && _CasOdpojeniMin > 0) _Timer = new System.Threading.Timer(_Callback, null, 0, 5000);
            }
            catch (XmlConnectorException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new XmlConnectorException(ex.Message, ex);
            }
            finally
            {
                _TimerTicks = 0;
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread every 5 seconds and shares _TimerTicks with the calls that
        /// reset it.
        /// </summary>
        private void _Timer_Tick(object stateInfo)
        {
            // Fires once, when the count equals the threshold exactly: 5 minutes gives 60 ticks,
            // about 300 seconds with no request.
            if (_TimerTicks == (ulong)_CasOdpojeniMin*12)
            {
                //chyba odhlášení (např. výpadek sítě) nesmí z vlákna časovače ukončit proces
                try
                {
                    // Disconnect disposes the timer after a successful log-off, so no further
                    // ticks follow.
                    Disconnect();
                }
                catch (XmlConnectorException)
                {
                }
            }
            // Counted after the check, so the first tick, at due time 0, compares 0.
            _TimerTicks++;
        }
    }

    /// <summary>
    /// A SOAP proxy base that sets keep-alive and a ten-minute timeout on every HTTP request it
    /// creates.
    /// </summary>
    [DesignerCategory("Code")]
    public class MySoapHttpClientProtocol : SoapHttpClientProtocol
    {
        protected override WebRequest GetWebRequest(Uri uri)
        {
            // The cast assumes the base class returns an HTTP request, which holds for http and
            // https URLs.
            HttpWebRequest webRequest = (HttpWebRequest)base.GetWebRequest(uri);
            webRequest.KeepAlive = KeepAlive;
            //nastavení timeoutu na 10min
            webRequest.Timeout = 600000;
            return webRequest;
        }

        /// <summary>
        /// Static, so one setting applies to every proxy built on this class; false closes the
        /// connection after each request.
        /// </summary>
        public static bool KeepAlive = false;
    }

    /// <summary>
    /// MyXmlReader
    /// </summary>
    public class MyXmlReader
    {
        #region Public Properties & Methods

        /// <summary>
        /// Pro čtení jednoho konkretního záznamu.
        /// </summary>
        public DataRow Row;

        /// <summary>
        /// Naplní DataTable pomocí MyXmlReader
        /// </summary>
        /// <param name="xml">Xml stream.</param>
        /// <param name="TableName">Název tabulky v XML streamu.</param>
        /// <returns>Vyplněný DataTable.</returns>
        public static DataTable ReadToDataTable(string xml, string TableName)
        {
            // Parses a whole XML string in one pass: the schema gives the columns, and each
            // matching element becomes one row.
            try
            {
                MyXmlReader xr = new MyXmlReader(new XmlTextReader(new StringReader(xml)), TableName);
                // A copy of the schema table, so rows are added to a table separate from the
                // reader's own, which is reused for every row.
                DataTable dt = xr._DtStructure.Copy();
                while (xr.Read())
                {
                    // Adds values by position, which works because the copy has the same columns
                    // in the same order.
                    dt.Rows.Add(xr.Row.ItemArray);
                }
                return dt;
            }
            catch (Exception ex)
            {
                // Any parse or conversion failure is reported with the fixed text and the original
                // message as detail.
                throw new XmlCommunicator.UnsuccessfulXmlDataException("Chyba při parsování výstupního XML.", ex.Message, ex);
            }
        }

        /// <summary>
        /// Konstruktor třídy.
        /// </summary>
        /// <param name="url">URL pro načtení XmlTextReader</param>
        public MyXmlReader(string url)
        {
            // Stores the source so that Close deletes the file at this path afterwards.
            _Url = url;
            _MyXmlReader(new XmlTextReader(url));
        }

        /// <summary>
        /// Konstruktor třídy.
        /// </summary>
        /// <param name="xtr">XmlTextReader načtený z nějakého zdroje.</param>
        public MyXmlReader(XmlTextReader xtr)
        {
            _MyXmlReader(xtr);
        }

        /// <summary>
        /// Konstruktor třídy.
        /// </summary>
        /// <param name="xtr">XmlTextReader načtený z nějakého zdroje.</param>
        /// <param name="tableName">Název DataTable do kterého načítáme.</param>
        public MyXmlReader(XmlTextReader xtr, string tableName)
        {
            // Set before the schema is read, because schema parsing looks for the xs:element with
            // this name; other constructors use "Table1".
            _TableName = tableName;
            _MyXmlReader(xtr);
        }

        /// <summary>
        /// Načte informace do DataRow.
        /// </summary>
        /// <returns>True, existuje-li další DataRow.</returns>
        public bool Read()
        {
            // Continues from where schema parsing stopped and skips nodes until the next start
            // element named like the table.
            while (_Xtr.Read())
            {	//nalezen vyhovující element pro ukládání dat
                if (_Xtr.NodeType == XmlNodeType.Element && _Xtr.Name == _TableName)
                {
                    string elname = "";
                    // A fresh row with the schema's columns; the previous Row object is left as it
                    // was.
                    Row = _DtStructure.NewRow();
                    while (_Xtr.Read())
                    {	//dosažen konec tabulky
                        // Any node with the table's name ends the row, usually its end tag, and
                        // the next call continues from there.
                        if (_Xtr.Name == _TableName)
                        {
                            return true;
                        }
                        //načtení názvu elementu a pokud je nastaven default na AllowDBNull, nastaví se na NULL
                        if (_Xtr.NodeType == XmlNodeType.Element)
                        {
                            // Element names are matched to columns after "_x0020_" is turned into
                            // a space, as in schema parsing.
                            elname = _ConvertString(_Xtr.Name);
                            // An empty element gets no text node, so this default stays: DBNull
                            // where nulls are allowed, otherwise "", 0, zero or DateTime.MinValue
                            // by type. Columns of other types keep the row's default.
                            if (_DtStructure.Columns[elname].AllowDBNull)
                                Row[elname] = DBNull.Value;
                            else
                            {
                                //jinak se nastaví prázdná hodnota podle datového typu
                                if (_DtStructure.Columns[elname].DataType == typeof(string))
                                    Row[elname] = string.Empty;
                                else if (_DtStructure.Columns[elname].DataType == typeof(int))
                                    Row[elname] = 0;
                                else if (_DtStructure.Columns[elname].DataType == typeof(decimal))
                                    Row[elname] = decimal.Zero;
                                else if (_DtStructure.Columns[elname].DataType == typeof(DateTime))
                                    Row[elname] = DateTime.MinValue;
                            }
                        }
                        //načtení hodnoty do sloupce podle schematu DataTable
                        if (_Xtr.NodeType == XmlNodeType.Text)
                        {
                            // Uses the name of the last element seen, so text is stored in the
                            // column of its enclosing element.
                            object o = _GetValue(elname);
                            // Empty text leaves the default set when the element started.
                            if (_Xtr.Value.Length > 0)
                                Row[elname] = o;
                        }
                    }
                }
            }

            // No further table element before the end of the input.
            return false;
        }

        /// <summary>
        /// Uzavře XmlTextReader
        /// </summary>
        public void Close()
        {
            // Closes the reader and, when it was built from a path, deletes that file; the
            // instance cannot be used afterwards.
            _Xtr.Close();
            _Xtr = null;
            if (!string.IsNullOrEmpty(_Url))
                System.IO.File.Delete(_Url);
            _DtStructure.Dispose();
            _DtStructure = null;
            Row = null;
        }

        #endregion

        #region Private properties & methods

        /// <summary>
        /// Name of the table element in both the schema and the data; default "Table1".
        /// </summary>
        private string _TableName = "Table1";
        private XmlTextReader _Xtr;
        /// <summary>
        /// Column layout built from the schema; each Read creates its row from it.
        /// </summary>
        private DataTable _DtStructure;
        private string _Url;

        /// <summary>
        /// Konstruktor třídy.
        /// </summary>
        /// <param name="xtr">Xml Text Reader zdroj, ze kterého se má číst Xml</param>
        public void _MyXmlReader(XmlTextReader xtr)
        {
            // Reads the inline XSD to build the columns, leaving the reader positioned after the
            // schema so Read continues with the data.
            _Xtr = xtr;
            // DTD declarations are skipped rather than processed.
            _Xtr.DtdProcessing = DtdProcessing.Ignore;
            _DtStructure = new DataTable(_TableName);
            while (_Xtr.Read())
            {	//nalezen Element
                if (_Xtr.NodeType == XmlNodeType.Element)
                {	//nalezen element schematu
                    if (_Xtr.Name == "xs:element")
                    {	//je to element tabulky?
                        // Only the xs:element whose name equals the table name starts column
                        // parsing; other xs:element nodes before it are passed over.
                        _Xtr.MoveToAttribute("name");
                        if (_Xtr.Value == _TableName)
                        {	//načtení jednotlivých elementů
                            while (_Xtr.Read())
                            {	//konec schematu? Končíme načítání schematu
                                // Returning here leaves the reader just after the schema, so the
                                // data elements that follow are still unread.
                                if (_Xtr.NodeType == XmlNodeType.EndElement && _Xtr.Name == "xs:schema") return;
                                //start jednotlivých elementů, aneb načtení typu sloupce v DataTable
                                if (_Xtr.NodeType == XmlNodeType.Element && _Xtr.Name == "xs:element")
                                {
                                    string elname = "";
                                    string eltype = "";
                                    string maxlength = "";
                                    bool allownull = false;

                                    //název elementu, tj. název sloupce
                                    _Xtr.MoveToAttribute("name");
                                    // The column name is the element name with "_x0020_" decoded
                                    // to a space, for example "Order_x0020_Date" to "Order Date".
                                    elname = _ConvertString(_Xtr.Value);
                                    //allowdbfrombnull; pokud neexistuje je to AllowDbNull = true
                                    allownull = !_Xtr.MoveToAttribute("msprop:AllowDBNullFromDB") || _Xtr.Value == "True";
                                    //nalezení typu elementu;existuje-li jeho atribut type, pak je schéma načítáno z memory
                                    //jinak je načítáno z url a element je typu restricted
                                    if (_Xtr.MoveToAttribute("type"))
                                    {	//element typu memory
                                        // A type attribute gives the type directly, for example
                                        // "xs:int".
                                        eltype = _Xtr.Value;
                                    }
                                    else
                                    {	//načítáme XmlSchema pro element typu restricted
                                        // Without a type, the type comes from the base of the next
                                        // xs:restriction, and an xs:maxLength after it sets the
                                        // length.
                                        while (_Xtr.Read())
                                        {
                                            if (_Xtr.NodeType == XmlNodeType.Element && _Xtr.Name == "xs:restriction")
                                            {
                                                _Xtr.MoveToAttribute("base");
                                                eltype = _Xtr.Value;
                                                while (_Xtr.Read())
                                                {
                                                    if (_Xtr.NodeType == XmlNodeType.Element && _Xtr.Name == "xs:maxLength")
                                                    {
                                                        _Xtr.MoveToAttribute("value");
                                                        maxlength = _Xtr.Value;
                                                        // The first maxLength ends the search, and so does
                                                        // the restriction; the outer loop then moves on to
                                                        // the next element.
                                                        break;
                                                    }
                                                }
                                                break;
                                            }
                                        }
                                    }
                                    //nastavení sloupce DataTable
                                    switch (eltype)
                                    {
                                        case "xs:string":
                                            _DtStructure.Columns.Add(elname, typeof(string));
                                            break;
                                        case "xs:decimal":
                                            _DtStructure.Columns.Add(elname, typeof(decimal));
                                            break;
                                        case "xs:int":
                                            _DtStructure.Columns.Add(elname, typeof(int));
                                            break;
                                        case "xs:dateTime":
                                            _DtStructure.Columns.Add(elname, typeof(System.DateTime));
                                            break;
                                        // Unknown or missing types, such as "xs:boolean", become
                                        // string columns.
                                        default:
                                            _DtStructure.Columns.Add(elname, typeof(string));
                                            break;
                                    }
                                    if (maxlength.Length > 0)
                                        _DtStructure.Columns[elname].MaxLength = Convert.ToInt32(maxlength);
                                    _DtStructure.Columns[elname].AllowDBNull = allownull;
                                }
                            }
                        }
                    }
                }
            }
            // Reached only when no closing xs:schema was seen.
            xtr.ResetState();
        }

        /// <summary>
        /// Converts the current text node for the named column: DateTime by DateTime.Parse in the
        /// current culture, strings decoded, decimals parsed leniently. For other types the raw
        /// text is returned.
        /// </summary>
        private object _GetValue(string name)
        {
            object o = _Xtr.Value;
            if (_DtStructure.Columns[name].DataType == typeof(System.DateTime))
            {
                o = DateTime.Parse(o.ToString());
            }
            else if (_DtStructure.Columns[name].DataType == typeof(String))
            {
                o = _ConvertString(o.ToString());
            }
            else if (_DtStructure.Columns[name].DataType == typeof(System.Decimal))
            {
                o = _ConvertToDecimal(o, decimal.Zero);
            }
            return o;
        }

        private string _ConvertString(string s)
        {
            // Turns the XML-encoded space "_x0020_" back into a space; no other escapes are
            // decoded.
            return s.Replace("_x0020_", " ");
        }

        private decimal _ConvertToDecimal(object source, decimal def)
        {
            try
            {
                CultureInfo cult = CultureInfo.InvariantCulture.Clone() as CultureInfo;
                cult.NumberFormat.NumberDecimalSeparator = ".";
                // Commas become dots before parsing with "." as separator: "1,5" gives 1.5, but
                // "1.234,5" becomes "1.234.5", fails, and returns def.
                return Convert.ToDecimal(source.ToString().Replace(",", "."), cult);
            }
            catch
            {
                return def;
            }
        }

        #endregion
    }

    /// <summary>
    /// Static helpers that build request elements, send them through an XmlConnector, and convert
    /// values and XSD type names.
    /// </summary>
    public class XmlCommunicator
    {
        /// <summary>
        /// Keeps the short text and the detail as separate fields besides the prefixed message.
        /// </summary>
        public class UnsuccessfulXmlDataException : ApplicationException
        {
            public string Text;
            public string Detail;
            public UnsuccessfulXmlDataException(string text, string detail, Exception innerException) :
                base("Chyba zpracování XML zprávy: " + text, innerException) 
            {
                Text = text;
                Detail = detail;
            }
        }

        /// <summary>
        /// Its names are sent as RESULTTYPE in a query request.
        /// </summary>
        public enum XmlQuerySelectTypes
        {
            ADORECORDSET,
            DATASET,
            RECORDIDS,
            RECORDS
        }

        /// <summary>
        /// Same lenient parsing as MyXmlReader: commas turn into dots, and any failure, including
        /// null input, returns def.
        /// </summary>
        public static decimal ConvertToDecimal(object source, decimal def)
        {
            try
            {
                CultureInfo cult = CultureInfo.InvariantCulture.Clone() as CultureInfo;
                cult.NumberFormat.NumberDecimalSeparator = ".";
                return Convert.ToDecimal(source.ToString().Replace(",", "."), cult);
            }
            catch
            {
                return def;
            }   
        }

        /// <summary>
        /// Reads six digits as yymmdd: the first two are prefixed with "20" for the year, the next
        /// two give the month and the last two the day. Shorter input or an invalid date throws.
        /// </summary>
        public static DateTime ConvertToDateTime(string rrmmdd)
        {
            int rr = Convert.ToInt32("20"+rrmmdd.Substring(0,2));
            int mm = Convert.ToInt32(rrmmdd.Substring(2,2));
            int dd = Convert.ToInt32(rrmmdd.Substring(4,2));
            return new DateTime(rr, mm, dd);
        }

        #region XML atribute zpracování

        /// <summary>
        /// Maps an XSD type name to a CLR type; "_" stands for char, and any unknown name throws
        /// ArgumentException.
        /// </summary>
        public static System.Type XmlDataTypeNameInverse(string type)
        {
            switch (type)
            {
                case "_": return typeof(char);
                case "base64Binary": return typeof(byte[]);
                case "dateTime": return typeof(DateTime);
                case "duration": return typeof(TimeSpan);
                case "decimal": return typeof(decimal);
                case "boolean": return typeof(bool);
                case "float": return typeof(float);
                case "double": return typeof(double);
                case "byte": return typeof(sbyte);
                case "unsignedByte": return typeof(byte);
                case "short": return typeof(short);
                case "int": return typeof(int);
                case "long": return typeof(long);
                case "unsignedShort": return typeof(ushort);
                case "unsignedInt": return typeof(uint);
                case "unsignedLong": return typeof(ulong);
                case "anyURI": return typeof(Uri);
                case "hexBinary": return typeof(System.Data.SqlTypes.SqlBinary);
                case "string": return typeof(string);
                case "anyType": return typeof(object);
                default: throw new ArgumentException(string.Format("Invalid type '{0}'", type), "type");
            }
        }

        /// <summary>
        /// The inverse mapping, which also accepts SqlTypes; an unknown type gives an empty string.
        /// int matches its first branch, so the later one matters only for SqlInt32. A round trip
        /// turns SqlInt32 into int.
        /// </summary>
        public static string XmlDataTypeName(Type type)
        {
            if (type == typeof(char)) { return "_"; }
            else if (type == typeof(byte[]) || type == typeof(SqlBytes)) { return "base64Binary"; }
            else if (type == typeof(DateTime) || type == typeof(SqlDateTime)) { return "dateTime"; }
            else if (type == typeof(TimeSpan)) { return "duration"; }
            else if (type == typeof(decimal) || type == typeof(SqlDecimal) || type == typeof(SqlMoney)) { return "decimal"; }
            else if (type == typeof(int)) { return "int"; }
            else if (type == typeof(bool) || type == typeof(SqlBoolean)) { return "boolean"; }
            else if (type == typeof(float) || type == typeof(SqlSingle)) { return "float"; }
            else if (type == typeof(double) || type == typeof(SqlDouble)) { return "double"; }
            else if (type == typeof(sbyte) || type == typeof(SqlByte)) { return "byte"; }
            else if (type == typeof(byte)) { return "unsignedByte"; }
            else if (type == typeof(short) || type == typeof(SqlInt16)) { return "short"; }
            else if (type == typeof(int) || type == typeof(SqlInt32)) { return "int"; }
            else if (type == typeof(long) || type == typeof(SqlInt64)) { return "long"; }
            else if (type == typeof(ushort)) { return "unsignedShort"; }
            else if (type == typeof(uint)) { return "unsignedInt"; }
            else if (type == typeof(ulong)) { return "unsignedLong"; }
            else if (type == typeof(Uri)) { return "anyURI"; }
            else if (type == typeof(SqlBinary)) { return "hexBinary"; }
            else if (type == typeof(string) || type == typeof(SqlGuid) || type == typeof(SqlString) || type == typeof(SqlChars)) { return "string"; }
            else if (type == typeof(object) || type == typeof(SqlXml)) { return "anyType"; }
            else { return String.Empty; }
        }
        #endregion

        #region Vstupní zprávy

        private const string _XMLHeader = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>";

        /// <summary>
        /// Builds one QUERYSELECT element and sends only its OuterXml, for example &lt;QUERYSELECT
        /// RESULTTYPE="DATASET" CLASSID="5" SELECT="..."/&gt;; the element is never added to the
        /// document.
        /// </summary>
        public static string XmlQuerySelect(XmlConnector c, int classId, XmlQuerySelectTypes type, string select)
        {
            XmlDocument d = new XmlDocument();

            XmlElement el = d.CreateElement("QUERYSELECT");
            el.SetAttribute("RESULTTYPE", type.ToString());
            el.SetAttribute("CLASSID", classId.ToString());
            el.SetAttribute("SELECT", select);

            return c.ProcessXml(el.OuterXml);
        }

        public static System.Data.DataTable XmlQuerySelectDT(XmlConnector c, int classId, XmlQuerySelectTypes type, string select)
        {
            string outXml = XmlQuerySelect(c, classId, type, select);
            // Expects the reply rows to use the "Table1" element name and an inline schema.
            DataTable dt = MyXmlReader.ReadToDataTable(outXml, "Table1");
            foreach (DataColumn col in dt.Columns)
            {
                // Also decodes XML name escapes other than spaces in column names, for example
                // "_x002E_" to ".".
                col.ColumnName = XmlConvert.DecodeName(col.ColumnName);
            }
            return dt;
        }

        /// <summary>
        /// XML stream vracející obsah záznamu, případně nového záznamu ve složce.
        /// </summary>
        public static string XmlRetrieveXml(XmlConnector c, int classId, int folderId, int subjectId)
        {
            XmlDocument d = new XmlDocument();

            // A non-zero subjectId asks for an existing record as <RETRIEVE><RECORD CLASSID
            // SUBJECTID/></RETRIEVE>; zero asks for a new record template in the folder, and
            // folderId is used only then.
            if (subjectId != 0)
            {
                XmlElement retrieve = d.CreateElement("RETRIEVE");
                d.AppendChild(retrieve);

                XmlElement record = d.CreateElement("RECORD");
                record.SetAttribute("CLASSID", classId.ToString());
                record.SetAttribute("SUBJECTID", subjectId.ToString());

                d.DocumentElement.PrependChild(record);
            }
            else
            {
                XmlElement ne = d.CreateElement("NEW");
                ne.SetAttribute("CLASSID", classId.ToString());
                ne.SetAttribute("FOLDERID", folderId.ToString());
                d.AppendChild(ne);
            }

            return c.ProcessXml(d.OuterXml);
        }

        /// <summary>
        /// Vloží nebo aktualizuje informace o souboru.
        /// </summary>
        public static XmlResult XmlInsertUpdate(XmlConnector c, string xmlIn)
        {
            XmlDocument d = new XmlDocument();
            XmlElement el = d.CreateElement("INSERTUPDATE");
            // The caller's XML becomes the element's content, so it must be well-formed markup or
            // InnerXml throws.
            el.InnerXml = xmlIn;
            d.AppendChild(el);

            string xmlOut = c.ProcessXml(d.OuterXml);

            XmlResult res = new XmlResult(xmlOut);
            // Application failures are checked before system failures, so when both are present,
            // the application text is reported.
            if (res.IsNotEmpty(res.FailTextApp) || res.IsNotEmpty(res.FailTextAppDetail))
                throw new UnsuccessfulXmlDataException(res.FailTextApp, res.FailTextAppDetail, null);
            if (res.IsNotEmpty(res.FailTextSys) || res.IsNotEmpty(res.FailTextSysDetail))
                throw new UnsuccessfulXmlDataException(res.FailTextSys, res.FailTextSysDetail, null);
            return res;
        }

        /// <summary>
        /// Vrací instanci třídy NInstance.
        /// </summary>
        public static NInstance XmlRetrieve(XmlConnector c, int classId, int folderId, int subjectId)
        {
            // The reply is passed unchecked to NInstance.FillInstance.
            string xmlOut = XmlRetrieveXml(c, classId, folderId, subjectId);

            NInstance ret = new NInstance();
            ret.FillInstance(xmlOut);

            return ret;
        }
        #endregion
    }

}
