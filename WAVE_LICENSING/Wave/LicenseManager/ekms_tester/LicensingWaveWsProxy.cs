namespace Wave.LicenseManager.ekms_tester {
    using System.Diagnostics;
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    using System.ComponentModel;
    
    
    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ErasWebServiceSoap", Namespace="http://eKMS.example/")]
    public partial class ErasWebService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        /// <remarks/>
        [System.Diagnostics.DebuggerStepThroughAttribute()]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://eKMS.example/ActivateLicense", RequestNamespace="http://eKMS.example/", ResponseNamespace="http://eKMS.example/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public long ActivateLicense(string featureID, string sName, string sSID, out string xmlLicense) {
            object[] results = this.Invoke("ActivateLicense", new object[] {
                        featureID,
                        sName,
                        sSID});
            xmlLicense = ((string)(results[1]));
            return ((long)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginActivateLicense(string featureID, string sName, string sSID, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ActivateLicense", new object[] {
                        featureID,
                        sName,
                        sSID}, callback, asyncState);
        }
        
        /// <remarks/>
        public long EndActivateLicense(System.IAsyncResult asyncResult, out string xmlLicense) {
            object[] results = this.EndInvoke(asyncResult);
            xmlLicense = ((string)(results[1]));
            return ((long)(results[0]));
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.42")]
    public delegate void ActivateLicenseCompletedEventHandler(object sender, ActivateLicenseCompletedEventArgs e);
    
    /// <remarks/>
    public class ActivateLicenseCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        internal ActivateLicenseCompletedEventArgs(System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
        }
    }
}
