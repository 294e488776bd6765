namespace XmlCommunicator.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    internal sealed class Settings : global::System.Configuration.ApplicationSettingsBase
    {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://erpserver.example/erp/data.asmx")]
        public string XmlCommunicator_WsData_Data
        {
            get
            {
                return ((string)(this["XmlCommunicator_WsData_Data"]));
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://erpserver.example/erpa/servicegate.asmx")]
        public string XmlCommunicator_WsServiceGate_ServiceGate
        {
            get
            {
                return ((string)(this["XmlCommunicator_WsServiceGate_ServiceGate"]));
            }
        }
    }
}

namespace XmlCommunicator.WsServiceGate
{
    using System;
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "ServiceGateSoap", Namespace = "http://erpvendor.example/webservices/")]
    public partial class ServiceGate : System.Web.Services.Protocols.SoapHttpClientProtocol
    {

        private System.Threading.SendOrPostCallback LogOnOperationCompleted;

        private System.Threading.SendOrPostCallback ProcessXmlOperationCompleted;

        private System.Threading.SendOrPostCallback LogOffOperationCompleted;

        private System.Threading.SendOrPostCallback KeepAliveOperationCompleted;

        private bool useDefaultCredentialsSetExplicitly;

        public ServiceGate()
        {
            this.Url = global::XmlCommunicator.Properties.Settings.Default.XmlCommunicator_WsServiceGate_ServiceGate;
            if ((this.IsLocalFileSystemWebService(this.Url) == true))
            {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else
            {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public new string Url
        {
            get
            {
                return base.Url;
            }
            set
            {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true)
                            && (this.useDefaultCredentialsSetExplicitly == false))
                            && (this.IsLocalFileSystemWebService(value) == false)))
                {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }

        public new bool UseDefaultCredentials
        {
            get
            {
                return base.UseDefaultCredentials;
            }
            set
            {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }

        public event LogOnCompletedEventHandler LogOnCompleted;

        public event ProcessXmlCompletedEventHandler ProcessXmlCompleted;

        public event LogOffCompletedEventHandler LogOffCompleted;

        public event KeepAliveCompletedEventHandler KeepAliveCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://erpvendor.example/webservices/LogOn", RequestNamespace = "http://erpvendor.example/webservices/", ResponseNamespace = "http://erpvendor.example/webservices/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LogOn(string profile, string username, string password, string language, string options)
        {
            object[] results = this.Invoke("LogOn", new object[] {
                        profile,
                        username,
                        password,
                        language,
                        options});
            return ((string)(results[0]));
        }

        public void LogOnAsync(string profile, string username, string password, string language, string options)
        {
            this.LogOnAsync(profile, username, password, language, options, null);
        }

        public void LogOnAsync(string profile, string username, string password, string language, string options, object userState)
        {
            if ((this.LogOnOperationCompleted == null))
            {
                this.LogOnOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogOnOperationCompleted);
            }
            this.InvokeAsync("LogOn", new object[] {
                        profile,
                        username,
                        password,
                        language,
                        options}, this.LogOnOperationCompleted, userState);
        }

        private void OnLogOnOperationCompleted(object arg)
        {
            if ((this.LogOnCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LogOnCompleted(this, new LogOnCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://erpvendor.example/webservices/ProcessXml", RequestNamespace = "http://erpvendor.example/webservices/", ResponseNamespace = "http://erpvendor.example/webservices/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ProcessXml(string sessionToken, string inputXml)
        {
            object[] results = this.Invoke("ProcessXml", new object[] {
                        sessionToken,
                        inputXml});
            return ((string)(results[0]));
        }

        public void ProcessXmlAsync(string sessionToken, string inputXml)
        {
            this.ProcessXmlAsync(sessionToken, inputXml, null);
        }

        public void ProcessXmlAsync(string sessionToken, string inputXml, object userState)
        {
            if ((this.ProcessXmlOperationCompleted == null))
            {
                this.ProcessXmlOperationCompleted = new System.Threading.SendOrPostCallback(this.OnProcessXmlOperationCompleted);
            }
            this.InvokeAsync("ProcessXml", new object[] {
                        sessionToken,
                        inputXml}, this.ProcessXmlOperationCompleted, userState);
        }

        private void OnProcessXmlOperationCompleted(object arg)
        {
            if ((this.ProcessXmlCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.ProcessXmlCompleted(this, new ProcessXmlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://erpvendor.example/webservices/LogOff", RequestNamespace = "http://erpvendor.example/webservices/", ResponseNamespace = "http://erpvendor.example/webservices/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string LogOff(string sessionToken)
        {
            object[] results = this.Invoke("LogOff", new object[] {
                        sessionToken});
            return ((string)(results[0]));
        }

        public void LogOffAsync(string sessionToken)
        {
            this.LogOffAsync(sessionToken, null);
        }

        public void LogOffAsync(string sessionToken, object userState)
        {
            if ((this.LogOffOperationCompleted == null))
            {
                this.LogOffOperationCompleted = new System.Threading.SendOrPostCallback(this.OnLogOffOperationCompleted);
            }
            this.InvokeAsync("LogOff", new object[] {
                        sessionToken}, this.LogOffOperationCompleted, userState);
        }

        private void OnLogOffOperationCompleted(object arg)
        {
            if ((this.LogOffCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.LogOffCompleted(this, new LogOffCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://erpvendor.example/webservices/KeepAlive", RequestNamespace = "http://erpvendor.example/webservices/", ResponseNamespace = "http://erpvendor.example/webservices/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string KeepAlive(string sessionToken)
        {
            object[] results = this.Invoke("KeepAlive", new object[] {
                        sessionToken});
            return ((string)(results[0]));
        }

        public void KeepAliveAsync(string sessionToken)
        {
            this.KeepAliveAsync(sessionToken, null);
        }

        public void KeepAliveAsync(string sessionToken, object userState)
        {
            if ((this.KeepAliveOperationCompleted == null))
            {
                this.KeepAliveOperationCompleted = new System.Threading.SendOrPostCallback(this.OnKeepAliveOperationCompleted);
            }
            this.InvokeAsync("KeepAlive", new object[] {
                        sessionToken}, this.KeepAliveOperationCompleted, userState);
        }

        private void OnKeepAliveOperationCompleted(object arg)
        {
            if ((this.KeepAliveCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.KeepAliveCompleted(this, new KeepAliveCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        public new void CancelAsync(object userState)
        {
            base.CancelAsync(userState);
        }

        private bool IsLocalFileSystemWebService(string url)
        {
            if (((url == null)
                        || (url == string.Empty)))
            {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024)
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0)))
            {
                return true;
            }
            return false;
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LogOnCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {

        private object[] results;

        internal LogOnCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public string Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class ProcessXmlCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {

        private object[] results;

        internal ProcessXmlCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public string Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class LogOffCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {

        private object[] results;

        internal LogOffCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public string Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class KeepAliveCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {

        private object[] results;

        internal KeepAliveCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public string Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    public delegate void LogOnCompletedEventHandler(object sender, LogOnCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    public delegate void ProcessXmlCompletedEventHandler(object sender, ProcessXmlCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    public delegate void LogOffCompletedEventHandler(object sender, LogOffCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    public delegate void KeepAliveCompletedEventHandler(object sender, KeepAliveCompletedEventArgs e);
}

namespace XmlCommunicator.WsData
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "DataSoap", Namespace = "http://erpvendor.example/webservices/")]
    public partial class Data : global::XmlCommunicator.MySoapHttpClientProtocol
    {

        public Data()
        {
            this.Url = global::XmlCommunicator.Properties.Settings.Default.XmlCommunicator_WsData_Data;
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://erpvendor.example/webservices/GetInfo", RequestNamespace = "http://erpvendor.example/webservices/", ResponseNamespace = "http://erpvendor.example/webservices/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetInfo(string infoType, string options)
        {
            object[] results = this.Invoke("GetInfo", new object[] {
                        infoType,
                        options});
            return ((string)(results[0]));
        }
    }
}
