// Stand-in for the licence servers that the licence parts ask: 003's ELS (ActivateFeature) and 009's ERAS
// (ActivateLicense). A small SOAP responder on 127.0.0.1 that holds no licences, so it refuses every request.
using System;
using System.Net;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace LicenseServer
{
	public static class LicenseServer
	{
		// The code of both servers for "no licence is left".
		const int NoLicenceLeft = 1;

		// LicenseServer.exe <port>
		public static void Main(string[] args)
		{
			Start(int.Parse(args[0]));
			Console.WriteLine("Refusing licence requests on http://127.0.0.1:{0}/", args[0]);
			Thread.Sleep(Timeout.Infinite);
		}

		public static HttpListener Start(int port)
		{
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			new Thread(delegate()
			{
				while (listener.IsListening)
					Answer(listener.GetContext());
			}) { IsBackground = true }.Start();
			return listener;
		}

		static void Answer(HttpListenerContext context)
		{
			string body;
			try
			{
				XmlDocument request = new XmlDocument();
				request.Load(context.Request.InputStream);
				XmlNode call = request.SelectSingleNode("/*[local-name()='Envelope']/*[local-name()='Body']/*");
				string answer;
				if (call.LocalName == "ActivateFeature")
					answer = "<ErrorMsg>" + SecurityElement.Escape(string.Format("No licence of {0} is left for {1}.",
						Value(call, "FeatureID"), Value(call, "ComputerName"))) + "</ErrorMsg><ActivateFeatureResult>" + NoLicenceLeft + "</ActivateFeatureResult>";
				else if (call.LocalName == "ActivateLicense")
					answer = "<ActivateLicenseResult>" + NoLicenceLeft + "</ActivateLicenseResult>";
				else
					throw new NotSupportedException("Unknown operation " + call.LocalName);
				body = "<" + call.LocalName + "Response xmlns=\"" + call.NamespaceURI + "\">" + answer + "</" + call.LocalName + "Response>";
			}
			catch (Exception e)
			{
				context.Response.StatusCode = 500;
				body = "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>" + SecurityElement.Escape(e.Message) + "</faultstring></soap:Fault>";
			}
			byte[] bytes = Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
				+ body + "</soap:Body></soap:Envelope>");
			context.Response.ContentType = "text/xml; charset=utf-8";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		static string Value(XmlNode call, string name)
		{
			XmlNode node = call[name, call.NamespaceURI];
			return node == null ? "" : node.InnerText;
		}
	}
}
