/*
 * For each browser tab not yet marked unzipped, ExtractFiles derives a cabinet file path from the
 * tab's URL and the stored input folder and passes it with the output folder to a native unzip
 * routine. A tab is flagged only when that call does not return -1, so a later call retries just
 * the tabs that failed. Exceptions are logged rather than rethrown, and one ends the loop for the
 * remaining tabs.
 */
using System;
using System.Runtime.InteropServices;
using Wave.UserInterface.Controls;

namespace Wave.SecurityCenter
{
	/// <summary>
	/// Extracts the cabinet files of the plugins shown in the browser tabs.
	/// </summary>
	public class UnzipPlugin
	{
		private string m_inputLocation;
		private string m_outputLocation;
		private BrowserTabControl m_browser;

		/// <summary>
		/// Takes null-terminated character arrays, which is why the caller appends "\0" before
		/// ToCharArray.
		/// </summary>
		[DllImport ("AuthSptBridge.dll", EntryPoint="AuthSupportUnZipPlugin")]
		public static extern int AuthSupportUnZipPlugin(Char [] p_szInputFileLocation, Char [] p_szOutputFileLocation);
		#region log functions
		[DllImport("Quarodor_ESC_Logging.dll", EntryPoint="_PrintError")]
		public extern static void _PrintError(char [] function, int linenumber, char [] formatstring);

		[DllImport("Quarodor_ESC_Logging.dll", EntryPoint="_PrintEnter")]
		public extern static void _PrintEnter(char [] function, char [] formatstring);

		[DllImport("Quarodor_ESC_Logging.dll", EntryPoint="_PrintExit")]
		public extern static void _PrintExit(char [] function, char [] formatstring);

		[DllImport("Quarodor_ESC_Logging.dll", EntryPoint="_Print")]
		public extern static void _Print(char [] function, char [] formatstring);
		#endregion
		public UnzipPlugin(string strCabFilePath,string strOutPath,BrowserTabControl browserCtrl)
		{
			m_inputLocation = strCabFilePath;
			m_outputLocation = strOutPath;
			m_browser = browserCtrl;
		}

		public void ExtractFiles()
		{
			_PrintEnter("ExtractFiles".ToCharArray(),"x".ToCharArray());
			try
			{
				// Before extracting close the splash form
				SplashScreen.CloseForm();
				string strURL;
				string strCabPath;
				foreach(BrowserTabPage tabPage in m_browser.TabPages)
				{
					_Print("ExtractFiles".ToCharArray(),((m_browser.TabPages)).ToString().ToCharArray());
					if(!tabPage.IsUnzipped)
					{
						// The URL is cut just after ".scp" and the part from the last backslash is
						// appended to the input folder, so "C:\p\foo.scp?x" with input "D:\cabs"
						// gives "D:\cabs\foo.scp.cab".
						strURL = tabPage.Url.Substring(0,tabPage.Url.IndexOf(".scp")+4);
						strCabPath = m_inputLocation + strURL.Substring((strURL.LastIndexOf("\\")))+".cab";
						// A page is marked unzipped only when the native unzip succeeded.
						if (AuthSupportUnZipPlugin((strCabPath + "\0").ToCharArray(),(m_outputLocation + "\0").ToCharArray()) != -1)
							tabPage.IsUnzipped = true;
					}
				}
			}
			catch(Exception ex)
			{
				_PrintError("ExtractFiles".ToCharArray(),0,ex.Message.ToCharArray());
			}
			_PrintExit("ExtractFiles".ToCharArray(),"x".ToCharArray());
		}
	}
}
