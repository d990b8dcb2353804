using System;
using System.ComponentModel;
using System.Web.Services.Protocols;
using System.Diagnostics;
using System.Xml.Serialization;

namespace WaveLicenseCOMService.pif
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name = "BasicHttpBinding_IELSWebService", Namespace = "http://tempuri.org/")]
	public class ELSWebService : System.Web.Services.Protocols.SoapHttpClientProtocol
	{
		private System.Threading.SendOrPostCallback ActivateFeatureOperationCompleted;

		private bool useDefaultCredentialsSetExplicitly;

		public ELSWebService()
		{
			this.Url = WaveLicenseCOMService.Properties.Settings.Default.WaveLicenseCOMService_pif_ELSWebService;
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

		public event ActivateFeatureCompletedEventHandler ActivateFeatureCompleted;

		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IELSWebService/ActivateFeature", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public void ActivateFeature([System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string FeatureID, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string ComputerName, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string ComputerSID, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string SerialNumber, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string MACAddr, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] ref string ErrorMsg, out int ActivateFeatureResult, [System.Xml.Serialization.XmlIgnoreAttribute()] out bool ActivateFeatureResultSpecified)
		{
			object[] results = this.Invoke("ActivateFeature", new object[] {
						FeatureID,
						ComputerName,
						ComputerSID,
						SerialNumber,
						MACAddr,
						ErrorMsg});
			ErrorMsg = ((string)(results[0]));
			ActivateFeatureResult = ((int)(results[1]));
			ActivateFeatureResultSpecified = ((bool)(results[2]));
		}

		public void ActivateFeatureAsync(string FeatureID, string ComputerName, string ComputerSID, string SerialNumber, string MACAddr, string ErrorMsg)
		{
			this.ActivateFeatureAsync(FeatureID, ComputerName, ComputerSID, SerialNumber, MACAddr, ErrorMsg, null);
		}

		public void ActivateFeatureAsync(string FeatureID, string ComputerName, string ComputerSID, string SerialNumber, string MACAddr, string ErrorMsg, object userState)
		{
			if ((this.ActivateFeatureOperationCompleted == null))
			{
				this.ActivateFeatureOperationCompleted = new System.Threading.SendOrPostCallback(this.OnActivateFeatureOperationCompleted);
			}
			this.InvokeAsync("ActivateFeature", new object[] {
						FeatureID,
						ComputerName,
						ComputerSID,
						SerialNumber,
						MACAddr,
						ErrorMsg}, this.ActivateFeatureOperationCompleted, userState);
		}

		private void OnActivateFeatureOperationCompleted(object arg)
		{
			if ((this.ActivateFeatureCompleted != null))
			{
				System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
				this.ActivateFeatureCompleted(this, new ActivateFeatureCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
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

	public delegate void ActivateFeatureCompletedEventHandler(object sender, ActivateFeatureCompletedEventArgs e);

	[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "2.0.50727.3053")]
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	public class ActivateFeatureCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
	{
		private object[] results;

		internal ActivateFeatureCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
				base(exception, cancelled, userState)
		{
			this.results = results;
		}

		public string ErrorMsg
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((string)(this.results[0]));
			}
		}

		public int ActivateFeatureResult
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((int)(this.results[1]));
			}
		}

		public bool ActivateFeatureResultSpecified
		{
			get
			{
				this.RaiseExceptionIfNecessary();
				return ((bool)(this.results[2]));
			}
		}
	}
}
