// Stand-in for the ERP server's SOAP services, for tests and the example: not part of the XmlCommunicator library.
// It speaks SOAP 1.1 document/literal on 127.0.0.1 only: <base>/data.asmx (GetInfo) and <base>/servicegate.asmx
// (LogOn, KeepAlive, LogOff, ProcessXml), with base http://127.0.0.1:PORT/erp, and keeps everything in memory.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace ErpServer
{
    /// <summary>
    /// HTTP side of the stand-in: the SOAP envelope, the sessions and the users.
    /// </summary>
    public class Server
    {
        private const string _Namespace = "http://erpvendor.example/webservices/";
        private const string _SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly HttpListener _Listener = new HttpListener();
        private readonly List<string> _Profiles;
        private readonly Dictionary<string, string> _Users;
        private readonly int _Minutes;
        private readonly Dictionary<string, DateTime> _Sessions = new Dictionary<string, DateTime>();
        private readonly Messages _Messages = new Messages();
        private readonly int _Port;
        private bool _Redirect = true;

        public Server(int port, List<string> profiles, Dictionary<string, string> users, int minutes)
        {
            _Port = port;
            _Profiles = profiles;
            _Users = users;
            _Minutes = minutes;
        }

        /// <summary>
        /// Base URL of the services, http://127.0.0.1:PORT/erp.
        /// </summary>
        public string BaseUrl
        {
            get { return "http://127.0.0.1:" + _Port + "/erp"; }
        }

        /// <summary>
        /// Whether GETREDIRECTINFO names the base URL (true) or answers "" for no redirect.
        /// </summary>
        public bool Redirect
        {
            get { return _Redirect; }
            set { _Redirect = value; }
        }

        public void Start()
        {
            _Listener.Prefixes.Add("http://127.0.0.1:" + _Port + "/");
            _Listener.Start();
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            _Listener.Close();
        }

        private void Listen()
        {
            while (_Listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _Listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(delegate { Handle(context); });
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlElement operation = (XmlElement)request.SelectSingleNode("/*[local-name()='Envelope']/*[local-name()='Body']/*");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                foreach (XmlNode parameter in operation.ChildNodes)
                {
                    parameters[parameter.LocalName] = parameter.InnerText;
                }
                string service = context.Request.Url.AbsolutePath;
                string result;
                lock (_Sessions)
                {
                    result = Answer(service, operation.LocalName, parameters, context.Request);
                }
                if (result == null)
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"erp\"");
                }
                else
                {
                    Write(response, 200, Envelope(operation.LocalName, result));
                }
            }
            catch (Exception ex)
            {
                // An exception answers with status 500 and only its message as plain text, not
                // inside an envelope, whereas SOAP 1.1 reports a failure with status 500 and a
                // soap:Fault element in the Body of an envelope.
                Write(response, 500, ex.Message);
            }
            response.Close();
        }

        /// <summary>
        /// The operation's result text; null asks the caller for HTTP Basic credentials.
        /// </summary>
        private string Answer(string service, string operation, Dictionary<string, string> p, HttpListenerRequest request)
        {
            switch (service + "/" + operation)
            {
                case "/erp/data.asmx/GetInfo":
                    return GetInfo(Get(p, "infoType"), Get(p, "options"), request);
                case "/erp/servicegate.asmx/LogOn":
                    return LogOn(Get(p, "profile"), Get(p, "username"), Get(p, "password"), request);
                case "/erp/servicegate.asmx/KeepAlive":
                    string token = Get(p, "sessionToken");
                    if (!Alive(token))
                        return "ERROR: unknown or expired session";
                    _Sessions[token] = DateTime.Now.AddMinutes(_Minutes);
                    return _Minutes.ToString();
                case "/erp/servicegate.asmx/LogOff":
                    return _Sessions.Remove(Get(p, "sessionToken")) ? "OK" : "ERROR: unknown session";
                case "/erp/servicegate.asmx/ProcessXml":
                    if (!Alive(Get(p, "sessionToken")))
                        return "ERROR: ServerToClientData is null. Session does not exist or has expired.";
                    return _Messages.Process(Get(p, "inputXml"));
                default:
                    throw new InvalidOperationException("Unknown operation " + service + "/" + operation);
            }
        }

        private string GetInfo(string infoType, string options, HttpListenerRequest request)
        {
            switch (infoType)
            {
                case "GETREDIRECTINFO":
                    return _Redirect ? "http://" + request.Headers["Host"] + "/erp" : "";
                case "GETPROFILES":
                    return string.Join(options.StartsWith("delimiter=") ? options.Substring(10) : ";", _Profiles.ToArray());
                default:
                    return "ERROR: unknown info type " + infoType;
            }
        }

        private string LogOn(string profile, string username, string password, HttpListenerRequest request)
        {
            if (!_Profiles.Contains(profile))
                return "ERROR: unknown profile " + profile;
            if (username == "")
            {
                string authorization = request.Headers["Authorization"];
                if (authorization == null || !authorization.StartsWith("Basic "))
                    return null;
                string credentials = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6)));
                int colon = credentials.IndexOf(':');
                username = credentials.Substring(0, colon);
                username = username.Substring(username.IndexOf('\\') + 1);
                password = credentials.Substring(colon + 1);
            }
            string known;
            if (!_Users.TryGetValue(username, out known) || known != password)
                return "ERROR: wrong user name or password";
            string token = Guid.NewGuid().ToString("N");
            _Sessions[token] = DateTime.Now.AddMinutes(_Minutes);
            return token + "," + _Minutes;
        }

        private bool Alive(string token)
        {
            DateTime expires;
            if (_Sessions.TryGetValue(token, out expires) && expires > DateTime.Now)
                return true;
            _Sessions.Remove(token);
            return false;
        }

        private static string Get(Dictionary<string, string> parameters, string name)
        {
            string value;
            return parameters.TryGetValue(name, out value) ? value : "";
        }

        private static string Envelope(string operation, string result)
        {
            StringBuilder builder = new StringBuilder();
            using (XmlWriter w = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                w.WriteStartElement("soap", "Envelope", _SoapNamespace);
                w.WriteStartElement("soap", "Body", _SoapNamespace);
                w.WriteStartElement(operation + "Response", _Namespace);
                w.WriteElementString(operation + "Result", _Namespace, result);
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return builder.ToString();
        }

        private static void Write(HttpListenerResponse response, int status, string text)
        {
            byte[] body = new UTF8Encoding(false).GetBytes(text);
            response.StatusCode = status;
            response.ContentType = "text/xml; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }
    }
}
