/*
 * Hosts the main window of a Windows Forms application that finds plugin packages on disk, shows
 * each one as a tab in a browser-style tab control, and extracts their contents to a per-user
 * folder. Main first passes several startup gates (temporary-profile check, EULA check, an
 * AuthSupportAccess call), then shows a splash screen and builds the form. The form's Shown event
 * runs plugin discovery as a fixed chain: find, filter, register, exclude, filter again, then
 * install as tabs. The selected plugin and a shared common package are unzipped at once, and the
 * rest on a background thread. Pages report back through string messages that update a static
 * count of active plugin processes, which is checked on close. After the message loop ends, Main
 * deletes the extracted folder.
 */
namespace Wave.SecurityCenter
{

    using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.IO;
	using System.Reflection;
	using System.Resources;
    //Begin SSO Modification 06/12/2007
    using System.Runtime.InteropServices;
    //End SSO Modification 06/12/2007
    using System.Security.Cryptography.X509Certificates;
	using System.Security.Principal;
	using System.Text;
    using System.Threading;
	using System.Windows.Forms;
    using Microsoft.Win32;

	using Wave.EmbassySecurityCenter;

	/// <summary>
	/// The form also acts as an application-wide message filter; it is registered in ESCForm_Load
	/// so that PreFilterMessage sees key messages before any child control.
	/// </summary>
	public class EmbassySecurityCenter : System.Windows.Forms.Form, IMessageFilter
	{
        #region Inner Constants
/* Coverity - System.Windows.Forms.Form implements the interface IDisposable */
		private const int PT_TEMPORARY = 1;
		/// <summary>
		/// Used as the window title and message box caption, passed to SingleApplication.Run, and
		/// also compared with plugin identifiers in InstallPlugins to pick out the platform manager
		/// page.
		/// </summary>
		private const string APPNAME = "EMBASSY Security Center";

		//Begin OEM Specific: Update the feature names to correspond to the updated feature name in the RM database
		private const string ESCFeatureName     = "ESC7";
		/// <summary>
		/// Main passes the Lite name when RegistryAccess.IsLite() is true and the full name
		/// otherwise, as the first argument of AuthSupportAccess.
		/// </summary>
		private const string ESCLiteFeatureName = "ESCLite7";
		//End OEM Specific: Update the feature names to correspond to the updated feature name in the RM database

		//Begin OEM Specific : Update the reg feature names to correspond to the updated feature name in the RM database
		private const string  regFeatureName = "ESC7";
		//End OEM Specific : Update the reg feature names to correspond to the updated feature name in the RM database

		private const string regPath = "Software\\Contoso Ltd.\\Common\\License";

		private const string GTLURL = "http://activate.vendor.example:8080/gtlws/soap/Fulfill";

		/// <summary>
		/// Standard Win32 keyboard message codes; PreFilterMessage compares m.Msg with WM_KEYDOWN.
		/// </summary>
		private const int    WM_KEYDOWN = 0x0100;
		private const int    WM_KEYUP   = 0x0101;




        #endregion

        #region Instance Data
		/// <summary>
		/// Directory of the running executable, without the file name. It is static, so whichever
		/// of Main or a constructor runs first sets it, and later checks find it already set.
		/// </summary>
		internal static string m_AssemblyPath;
		/// <summary>
		/// Static count of plugin processes that have sent PluginStartProcess without a matching
		/// PluginEndProcess; ESCForm_Cancel asks for confirmation while it is above zero.
		/// </summary>
		private static int nPluginActiveCount=0;
		/// <summary>
		/// Stays null until FindPlugins runs, so RemovePlugins checks for null before deleting.
		/// </summary>
		private string ESC_PLUGIN_OUTPUT_FOLDER;
		/// <summary>
		/// Folder that holds the packed plugin .cab files, under the executable's directory.
		/// </summary>
		private string ESC_PLUGIN_INPUT_FOLDER;
		private FileInfo[] system_plugins_zipped;
		private Panel titlePanel;
		private System.ComponentModel.Container components;
		private Wave.UserInterface.Controls.BrowserTabControl browser;
		/// <summary>
		/// Plugin objects found on disk; FilterPlugins and FilterExcludedPlugins clear and rebuild
		/// it, so its contents and order change during DiscoverPlugins.
		/// </summary>
		private ArrayList m_plugins;
		/// <summary>
		/// Localized string resources; InitializeComponent hands it to the tab control, so it must
		/// exist before InitializeComponent runs.
		/// </summary>
		private ResourceManager LocRM;
		private Bitmap _myTitleBar;
		private System.Windows.Forms.PictureBox pictureBox1;

        /// <summary>
        /// Created in the constructor after InitializeComponent; HandlePageSentMessage asks it to
        /// refresh on UpdateTPMState.
        /// </summary>
        private StatusIndicator m_statusBar;
        /// <summary>
        /// Created lazily by whichever of RegisterPlugins or ExcludePlugins runs first, then shared
        /// by both.
        /// </summary>
        private PluginManager m_PluginManager;
		/// <summary>
		/// Readonly, so only a constructor can set it. InitializeComponent reads it for the form
		/// and tab control background, so it must be assigned before InitializeComponent is called.
		/// </summary>
		private readonly Color m_WaveCorporateBlue;
        #endregion

        #region Inner Class Wrappers

        //Begin SSO Modification 06/12/2007

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        public static extern bool PostMessage(IntPtr hWnd, int Msg, Int32 wParam, Int32 lParam);

        /// <summary>
        /// Main exits without a message when this returns false.
        /// </summary>
        [DllImport("WxEtsEula.dll", EntryPoint = "ETSWasEulaAccepted")]
        public static extern bool ETSWasEulaAccepted();

        /// <summary>
        /// Main treats a return of -1 as refusal and exits without showing anything.
        /// </summary>
        [DllImport("AuthSptBridge.dll", EntryPoint = "AuthSupportAccess")]
        public static extern int AuthSupportAccess( char[] lpApName, char[] lpPackageName );

        /// <summary>
        /// Takes a .cab path and an output folder; ESCForm_Shown appends "\0" to both strings
        /// because ToCharArray adds no terminator, and treats -1 as failure.
        /// </summary>
        [DllImport("AuthSptBridge.dll", EntryPoint = "AuthSupportUnZipPlugin")]
        public static extern int AuthSupportUnZipPlugin( char[] p_szInputFileLocation, char[] p_szOutputFileLocation );

        /// <summary>
        /// Userenv GetProfileType returns nonzero on success and fills the flags; Main compares
        /// them with PT_TEMPORARY.
        /// </summary>
        [DllImport("Userenv.dll", EntryPoint = "GetProfileType")]
        public static extern int GetProfileType(ref int pdwFlags);

        /// <summary>
        /// Native logging entry points take the function name and message as char arrays; callers
        /// pass 0 or 1 as the line number.
        /// </summary>
        [DllImport("Wavx_ESC_Logging.dll", EntryPoint = "_PrintError")]
        public static extern void _PrintError( char[] function, int linenumber, char[] formatstring );

        [DllImport("Wavx_ESC_Logging.dll", EntryPoint = "_PrintEnter")]
        public static extern void _PrintEnter( char[] function, char[] formatstring );

        [DllImport("Wavx_ESC_Logging.dll", EntryPoint = "_PrintExit")]
        public static extern void _PrintExit( char[] function, char[] formatstring );

        [DllImport("Wavx_ESC_Logging.dll", EntryPoint = "_Print")]
        public static extern void _Print( char[] function, char[] formatstring );

        //End SSO Modification 06/12/2007
        #endregion

        #region Constructors

        public EmbassySecurityCenter ()
            : this (null)
		{
            // This constructor chains to this(null), so this body runs after full initialization;
            // m_AssemblyPath and LocRM are already set by then, and the checks below find them
            // non-null.
            _PrintEnter("EmbassySecurityCenter".ToCharArray(), "x".ToCharArray());
			
			if (m_AssemblyPath == null)
			{
				m_AssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
				//strip off the file name
		
				m_AssemblyPath = Path.GetDirectoryName(m_AssemblyPath);
			}

            //Begin SSO Modification
            if (LocRM == null)
            {
                LocRM = new System.Resources.ResourceManager("Wave.SecurityCenter.Resource1",
                                            this.GetType().Assembly);
            }
            //End SSO Modification

            _PrintExit("EmbassySecurityCenter".ToCharArray(), "x".ToCharArray());
		}

		private string m_strPluginId = "";
		private int m_SelectedPluginIndex = -1;
		
		/// <summary>
		/// Builds the form for an optional plugin identifier, e.g. the second command-line argument
		/// after "/p". When pluginid is null, m_strPluginId stays "", so InstallPlugins falls back
		/// to the home page or the platform manager page.
		/// </summary>
		public EmbassySecurityCenter (string pluginid)
		{
            _PrintEnter("EmbassySecurityCenter".ToCharArray(), "x".ToCharArray());
			// m_AssemblyPath is static and is set once per process, e.g. "C:\App\ESC.exe" becomes
			// "C:\App".
			if (m_AssemblyPath == null)
			{
				m_AssemblyPath = System.Reflection.Assembly.GetExecutingAssembly().Location;
				//strip off the file name

				m_AssemblyPath = Path.GetDirectoryName(m_AssemblyPath);
			}
			
			// LocRM is created here, before InitializeComponent, because InitializeComponent
			// passes it to the BrowserTabControl constructor.
			if (LocRM == null)
			{
				LocRM = new System.Resources.ResourceManager("Wave.SecurityCenter.Resource1", 
											this.GetType().Assembly);
			}

			if (pluginid != null)
			{
				m_strPluginId = pluginid;
			}
			
			m_plugins = new ArrayList();
            // Assigned before InitializeComponent, which reads it for two BackColor settings; done
            // later, both would get the default Color.
            m_WaveCorporateBlue = Color.FromArgb(0, 61, 120);

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// Must come after InitializeComponent, because pictureBox1 only exists from then on; a
			// branded bitmap, if found, replaces the designer image.
			LoadBrandedResources(m_AssemblyPath);

			if (_myTitleBar != null)
			{
				pictureBox1.BackgroundImage = _myTitleBar;
			}

			this.Hide();
			this.Cursor = Cursors.WaitCursor;

            m_statusBar = new StatusIndicator();

			// The status indicator is added after the designer controls, so it sits on top of them
			// in the form's control collection.
			this.Controls.Add(m_statusBar);
			// Pages inside the tab control send string messages through this event; see
			// HandlePageSentMessage for the ones acted on.
			browser.PageSentMessage += new Wave.UserInterface.Controls.BrowserTabControl.PageSentMessageHandler(HandlePageSentMessage);
			this.Cursor = Cursors.Default;
            _Print("EmbassySecurityCenter".ToCharArray(), "Calling this.show()".ToCharArray());
			this.Show();
            // When pluginid is null the logger gets a null array rather than a string.
            _PrintExit("EmbassySecurityCenter".ToCharArray(), pluginid != null ? pluginid.ToCharArray() : null);
		}
		#endregion

		#region Methods

        /// <summary>
        /// The order matters: RegisterPlugins and ExcludePlugins only set Excluded flags, and
        /// FilterExcludedPlugins is what removes flagged plugins. InstallPlugins then turns the
        /// final, sorted list into tabs. Called from ESCForm_Shown.
        /// </summary>
        public void DiscoverPlugins()
		{
            _PrintEnter("DiscoverPlugins".ToCharArray(), "x".ToCharArray());
			FindPlugins();
			FilterPlugins();
			RegisterPlugins();
			ExcludePlugins();
			FilterExcludedPlugins();
			InstallPlugins(m_strPluginId);

		    this.Cursor = Cursors.Default;
			this.Show();
            _PrintExit("DiscoverPlugins".ToCharArray(), "x".ToCharArray());
		}

        /// <summary>
        /// Deletes the whole extracted plugin folder recursively; Main calls it after the message
        /// loop returns. A failure is logged and not rethrown.
        /// </summary>
        public void RemovePlugins()
        {
            try
            {
                //Begin SSO Modification 06-12-2007
                if (ESC_PLUGIN_OUTPUT_FOLDER != null)
                {
                    Directory.Delete(ESC_PLUGIN_OUTPUT_FOLDER, true);
                    _Print("RemovePlugins".ToCharArray(), "Removed Plugins Folder".ToCharArray());
                }
                //End SSO Modification 06-12-2007
            }
            catch (Exception removeException)
            {
                _PrintError("RemovePlugins".ToCharArray(), 0,
                    removeException.Message.ToCharArray());
            }
        }

        /// <summary>
        /// Makes the title panel borderless and white when a web browser document completes.
        /// </summary>
        private void DocumentCompleteHandler(object sender,
                    AxSHDocVw.DWebBrowserEvents2_DocumentCompleteEvent e)
        {
            titlePanel.BorderStyle = BorderStyle.None;
            titlePanel.BackColor = Color.White;
        }

		/// <summary>
		/// Gives each plugin a 1-based position string in current list order; for three plugins,
		/// OrderNumber becomes "1", "2" and "3".
		/// </summary>
		public void NumberPlugins()
		{
			int nCurrentPluginNumber = 1;
			for (int ii=0; ii<m_plugins.Count; ii++)
			{
				Wave.UserInterface.Controls.Plugin thePlugin = (Wave.UserInterface.Controls.Plugin)m_plugins[ii];

				string strNum = nCurrentPluginNumber.ToString();
				thePlugin.OrderNumber = strNum;
				nCurrentPluginNumber++;
			}
		}

		/// <summary>
		/// Adds one tab per plugin in list order: browser-type plugins get an HtmlTabPage that also
		/// receives LocRM, and all others get a ControlTabPage. The initial selection is chosen in
		/// priority order: the page whose identifier equals defaultid, then the "Home Pages Plugin"
		/// page, then the platform manager page, but only if the TPM is not owned.
		/// </summary>
		private void InstallPlugins (string defaultid)
		{
			Wave.UserInterface.Controls.BrowserTabPage thePlatformManagerPage = null;
			Wave.UserInterface.Controls.BrowserTabPage theHomePage = null;
			Wave.UserInterface.Controls.BrowserTabPage defaultPage = null;

			foreach (Wave.UserInterface.Controls.Plugin plugin in m_plugins)
			{
				Wave.UserInterface.Controls.BrowserTabPage page;

				if (plugin.Container == Wave.UserInterface.Controls.Plugin.ContainerType.Browser)
				{
					page = new Wave.UserInterface.Controls.HtmlTabPage(plugin, LocRM);
				}
				else
				{
					page = new Wave.UserInterface.Controls.ControlTabPage(plugin);
				}
				browser.TabPages.Add(page);

                // If several plugins share defaultid, the last one added wins; with defaultid ""
                // only a plugin with an empty identifier can match.
                if (defaultid == plugin.Identifier)
                {
                    defaultPage = page;
                }
				
				// Hide the Platform Manager plugin, we don't always want to display it up front
				if (APPNAME == plugin.Identifier)
				{
					thePlatformManagerPage = page;
				}
				else
				{
					// Remember the Home Pages plugin, we should default to that one...
					if ("Home Pages Plugin" == plugin.Identifier)
					{
						theHomePage = page;
					}
				}

			}

            // If none of the three candidate pages exists, no selection call is made and the tab
            // control keeps its own default.
            if (null != defaultPage)
            {
                browser.MovePageSelection(defaultPage);
            }
			else if (null != theHomePage)
			{
                browser.MovePageSelection(theHomePage);
			}
			else if(null != thePlatformManagerPage)
			{
				SelectPlatformManagerPluginIfNeeded(thePlatformManagerPage);
			}
		}

        #endregion

        #region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
            // Only managed components are disposed here, and only on an explicit Dispose; the base
            // class then releases the window.
            if( disposing )
            {
                if(components != null)
                {
                    components.Dispose();
                }
            }
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ResourceManager resources = new ResourceManager(typeof(EmbassySecurityCenter));
			this.titlePanel = new System.Windows.Forms.Panel();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.browser = new Wave.UserInterface.Controls.BrowserTabControl(LocRM);
			this.titlePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// titlePanel
			// 
			this.titlePanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.titlePanel.Controls.Add(this.pictureBox1);
			this.titlePanel.Location = new System.Drawing.Point(6, 4);
			this.titlePanel.Name = "titlePanel";
			this.titlePanel.Size = new System.Drawing.Size(648, 62);
			this.titlePanel.TabIndex = 1;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox1.BackColor = System.Drawing.Color.LightGray;
			this.pictureBox1.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pictureBox1.BackgroundImage")));
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(648, 62);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// browser
			// 
			this.browser.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.browser.AutoScroll = true;
			this.browser.BackColor = m_WaveCorporateBlue;
			this.browser.ButtonActiveColor = System.Drawing.Color.White;
			this.browser.ButtonInactiveColor = System.Drawing.Color.White;
            this.browser.Font = new System.Drawing.Font("Tahoma", 10.0F, System.Drawing.GraphicsUnit.Pixel);
			this.browser.ForeColor = System.Drawing.Color.Blue;
			this.browser.IDEPixelArea = false;
			this.browser.Location = new System.Drawing.Point(6, 72);
			this.browser.Name = "browser";

			//Begin SSO Modification 06/12/2007
			this.browser.Orientation = GetBrowserOrientation();
			//End SSO Modification 06/12/2007;
			
			this.browser.Size = new System.Drawing.Size(648, 462);
			this.browser.TabIndex = 0;
			this.browser.TextColor = System.Drawing.Color.Black;
			this.browser.TextInactiveColor = System.Drawing.Color.White;
			// 
			// EmbassySecurityCenter
			// 
			this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScaleBaseSize = new Size(5, 13);
			this.BackColor = m_WaveCorporateBlue;
			this.ClientSize = new System.Drawing.Size(656, 558);
			this.Controls.Add(this.browser);
			this.Controls.Add(this.titlePanel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "EmbassySecurityCenter";
			this.Text = APPNAME;
			this.Load += new System.EventHandler(this.ESCForm_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ESCForm_Cancel);
			this.titlePanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.StartPosition = FormStartPosition.CenterScreen;
		}
		#endregion

        #region Startup and Initialization
		/// <summary>
		/// Windows Forms and the COM objects used here need a single-threaded apartment on the UI
		/// thread.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
            Application.EnableVisualStyles();
            // Sets the UI culture to the regional-format culture, so localized resources follow
            // the user's regional settings.
            Thread.CurrentThread.CurrentUICulture  = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.Name);
			Assembly theCurrentAssembly = System.Reflection.Assembly.GetExecutingAssembly();
			ResourceManager LocRM = new ResourceManager("Wave.SecurityCenter.Resource1", theCurrentAssembly);

            string command = "";
			
			if (args.Length > 0)
			{
                command = args[0];
            }
            // The comparison is exact and case-sensitive: "/h" asks for help and exits, while "/H"
            // starts normally.
            if (command.CompareTo("/h") == 0)
            {
                Common.GetHelpFile(LocRM);
                return;
            }		

			// The parameterless Run gates the whole startup; when it returns false, the else
			// branch at the end passes APPNAME to the other overload instead.
			if (UserInterface.SingleApplication.Run())
			{
                bool specialStartup  = false;

                // StartsWith, so any first argument beginning with "/p" counts; the plugin
                // identifier is then read from args[1], so a second argument must be present or
                // the launch error handler below runs.
                if ( command.StartsWith("/p") )
                    specialStartup = true;              

                //Turn off all SystemEvent.Time events since the first DateTimeChanged event is causing
                //us to store an event in an Mscomm control. If this event is trapped, the app will not close.
                //This problem was never fixed directly.
                Microsoft.Win32.SystemEvents.KillTimer(Microsoft.Win32.SystemEvents.CreateTimer(Int32.MaxValue));	

                String authsptMode;

                try
                {
                    //Begin SSO Modification 06/12/2007

	                int pdwFlags = 0;
	                // A zero return means the profile type could not be read, and startup goes on;
	                // only a successful call that reports a temporary profile stops it.
	                if(GetProfileType(ref pdwFlags) != 0)
	                {
		                if(pdwFlags == PT_TEMPORARY)
		                {
			                MessageBox.Show(LocRM.GetString("resstrTempProfileMsg"),
				                APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Warning );
			                return;
		                }
	                }

                    authsptMode = "ETS";

                    if (ETSWasEulaAccepted() == false)
                    {
                        return;
                    }

                    //End SSO Modification 06/12/2007
                }
                catch (Exception ex)
                {
                    MessageBox.Show(LocRM.GetString("resstrError") + " " + ex.Message, APPNAME);
                    return;
                }

				try
				{
                    //Check License counters before approving
                    String m_strActiName;
                    // authsptMode is always "ETS" by this point, so the package name comes from
                    // the registry.
                    if (authsptMode == "ETS")
                    {
                        m_strActiName = RegistryAccess.GetPackageName();
                    }
                    else
                    {
                         m_strActiName = "";
                    }
					if( authsptMode != "ETS" || m_strActiName == "" )
                    {
                        AssemblyName theName = theCurrentAssembly.GetName();
                        Version theVersion = theName.Version;
                        string m_strFileversion = theVersion.Major.ToString() + "." + theVersion.Minor.ToString();
                        m_strActiName = "EMBASSY Security Center ";
                        m_strActiName += m_strFileversion;
                    }

                    //TPM Access
                    string szFeatureName;
                    if (RegistryAccess.IsLite())
                    {
                        szFeatureName = ESCLiteFeatureName;
                    }
                    else
                    {
                        szFeatureName = ESCFeatureName;
                    }

                    char[] lpApName = new char[255];
                    char[] lpPackageName = new char[255];

                    lpApName = szFeatureName.ToCharArray(0, szFeatureName.Length);
                    lpPackageName = m_strActiName.ToCharArray(0, m_strActiName.Length);

                    _Print("Main".ToCharArray(), "Calling AuthSupportAccess".ToCharArray());
                    // -1 ends startup silently; any exception lands in the catch below, which
                    // shows a license error and exits.
                    if (AuthSupportAccess(lpApName, lpPackageName) == -1)
                    {
                        _Print("Main".ToCharArray(), "Calling AuthSupportAccess - Failure".ToCharArray());
                        return;
                    }
                    _Print("Main".ToCharArray(), "Calling AuthSupportAccess - Success".ToCharArray());
                    //End SSO Modification 06/12/2007
				}
				catch (Exception e)
				{
					string strMsg = LocRM.GetString("resstrLicenseError") + "  " +
									LocRM.GetString("resstrError") + "  " + e.Message;
					MessageBox.Show( strMsg, APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Hand );
                    _PrintError("Main".ToCharArray(), 0,
                        e.Message.ToCharArray());
					return;
				}
				EmbassySecurityCenter frm = null;
				try 
				{
					if (m_AssemblyPath == null)
					{
						m_AssemblyPath = theCurrentAssembly.Location;
						//strip off the file name
						m_AssemblyPath = Path.GetDirectoryName(m_AssemblyPath);
					}
    				// Turns off the Windows Forms check that throws when a control is used from a
    				// thread other than its creator; the UnzipPlugin thread started in
    				// ESCForm_Shown is handed the tab control.
    				Control.CheckForIllegalCrossThreadCalls = false;

					// The splash screen loads its branded resources from the executable's folder,
					// the same place LoadBrandedResources looks.
					SplashScreen.BrandedResourcePath = m_AssemblyPath;
					SplashScreen.ShowSplashScreen();
					Application.DoEvents();
					_Print("Main".ToCharArray(), "Before Calling EmbassySecurityCenter".ToCharArray());
					
					//Begin SSO Modification 06/12/2007

					if (specialStartup)
                    {
                        // args[1] is the plugin identifier that InstallPlugins tries to select
                        // first.
                        frm  = new EmbassySecurityCenter (args[1]);
                    }
                    else
                    {
                        frm = new EmbassySecurityCenter ();
                    }
					_Print("Main".ToCharArray(), "After Calling EmbassySecurityCenter".ToCharArray());
					//End SSO Modification 06/12/2007

					//Prevent the splash form from showing up in the task list
					SplashScreen.FormOwner = frm;
					SplashScreen.SplashForm.Owner = frm;
					// Waits half a second before bringing the main form in front of the splash
					// screen.
					System.Threading.Thread.Sleep(500);
					frm.BringToFront();

					// Blocks until the main form closes; only then are the extracted plugins
					// removed and the application exit called.
					UserInterface.SingleApplication.Run(frm);

	                frm.RemovePlugins();
			   		UserInterface.SingleApplication.Exit();
				}
				catch(Exception ex)
				{
					MessageBox.Show (ex.Message);
                    _PrintError("Main".ToCharArray(), 1,
                        ex.Message.ToCharArray());

					// Without a splash form, the full exception details are shown before the
					// generic launch error; otherwise the launch error is owned by the splash
					// form.
					if (SplashScreen.SplashForm == null)
					{
						MessageBox.Show(ex.Source + "\n" + ex.Message + "\n" + ex.StackTrace, APPNAME);
						MessageBox.Show(LocRM.GetString("resstrAppLaunchError"), 
							APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Hand );
					}
					else
					{
						MessageBox.Show(SplashScreen.SplashForm, 
							            LocRM.GetString("resstrAppLaunchError"), 
								        APPNAME, MessageBoxButtons.OK, MessageBoxIcon.Hand );
					}
				}
			}
			else
			{
				try
				{
					// Exceptions from this call are swallowed, so this path ends without any
					// message.
					UserInterface.SingleApplication.Run(APPNAME);
 				}
				catch 
				{
 				}
			}
		}
		#endregion

		#region IMessageFilter interface methods
		/// <summary>
		/// Sees every queued message for the application once ESCForm_Load has added the filter.
		/// The key code is the low 16 bits of WParam; a help request is a WM_KEYDOWN whose key code
		/// or LParam equals Keys.F1. Every other message returns false and is dispatched as usual.
		/// </summary>
		public bool PreFilterMessage(ref Message m)
		{
			Keys keyCode = (Keys) ((int) m.WParam & 0xFFFF);

			// Check to see if we have the F1 key, or the help keystroke
			if( m.Msg == WM_KEYDOWN && ( keyCode == Keys.F1 || ((int) m.LParam) == (int) Keys.F1 ) )
			{
				// We have a help request, now we need to get the html file
				string strHelpFile = Common.GetHelpFile( this.LocRM );

				// If the file exists, show it
				if( "" != strHelpFile )
				{
					// Returning true consumes the key, so no control receives it. When GetHelpFile
					// returns "", the key is passed on.
					return true;
				}
			}
			return false;
		}
		#endregion

		#region Form Events
		/// <summary>
		/// Shown is raised after Load, so attaching the handler here still catches the first
		/// display; KeyPreview lets the form see key events before the focused control.
		/// </summary>
		private void ESCForm_Load (object sender, System.EventArgs e)
		{
			System.Windows.Forms.Application.AddMessageFilter (this);
			this.KeyPreview = true; 
			this.Shown += new EventHandler(this.ESCForm_Shown);
		}

		/// <summary>
		/// Runs discovery, then extracts the shared common.cab and the selected page's package
		/// synchronously so the first visible page can render, and hands the rest to a background
		/// thread. Any exception, including one rethrown by RegisterPlugins or ExcludePlugins,
		/// skips the remaining steps and is shown in a message box.
		/// </summary>
		protected virtual void ESCForm_Shown (object sender, System.EventArgs e)
		{
            try
			{
                _PrintEnter("ESCForm_Shown".ToCharArray(),
                    "x".ToCharArray());

				DiscoverPlugins();

                //SSO Modificiation Changes for Extracting Individual Plugin
                
                String UnzippedFilePath = ESC_PLUGIN_INPUT_FOLDER + "\\common.cab";

                // Both folders come from FindPlugins, which DiscoverPlugins has just run.
                if (System.IO.File.Exists(UnzippedFilePath))
                {
                    AuthSupportUnZipPlugin((UnzippedFilePath + "\0").ToCharArray(), (ESC_PLUGIN_OUTPUT_FOLDER + "\0").ToCharArray());
                }

                //SSO End Modificiation

                //Begin SSO Modification 08/03/2007
                // ESC SSO chnages to avoid CSC plugin refreshing automatically
                
                Wave.UserInterface.Controls.HtmlTabPage SelectedHtmlTab = browser.SelectedTab as Wave.UserInterface.Controls.HtmlTabPage;

                if (null != SelectedHtmlTab)
                {
                    String Url = SelectedHtmlTab.Url;
                    // The package path is cut right after ".scp"; e.g. a Url of
                    // C:\App\plugins\Foo.scp\page.htm gives C:\App\plugins\Foo.scp, then
                    // "\Foo.scp" plus ".cab" is looked up in the input folder.
                    String pluginname = Url.Substring(0, Url.IndexOf(".scp") + 4);

                    UnzippedFilePath = ESC_PLUGIN_INPUT_FOLDER + pluginname.Substring(pluginname.LastIndexOf(@"\")) + ".cab";

                    // IsUnzipped is set only on success, but the page is navigated again either
                    // way.
                    if (AuthSupportUnZipPlugin((UnzippedFilePath + "\0").ToCharArray(), (ESC_PLUGIN_OUTPUT_FOLDER + "\0").ToCharArray()) != -1)
                        SelectedHtmlTab.IsUnzipped = true;
                    SelectedHtmlTab.Navigate(SelectedHtmlTab.Url, true);
                }

                //End SSO Modification 08/03/2007

				UnzipPlugin unzipplugin = new UnzipPlugin(ESC_PLUGIN_INPUT_FOLDER, ESC_PLUGIN_OUTPUT_FOLDER,browser);
				// Marked as background so it cannot keep the process alive after the form closes,
				// and STA so it may touch COM-based controls.
				Thread unziptherestuff = new Thread(new ThreadStart(unzipplugin.ExtractFiles));
				unziptherestuff.IsBackground = true;
				unziptherestuff.SetApartmentState(ApartmentState.STA);
				unziptherestuff.Start();
			}
            catch (Exception ex)
            {
                _PrintError("ESCForm_Shown".ToCharArray(), 0,
                    ex.StackTrace.ToCharArray());
				MessageBox.Show(ex.Message + "\n" + ex.StackTrace, APPNAME);
            }
            _PrintExit("ESCForm_Shown".ToCharArray(), "x".ToCharArray());
 		}

		/// <summary>
		/// Ctrl+E selects the first tab and Enter calls HandleEnterKeyDown; each shows a message
		/// box and marks the key as handled.
		/// </summary>
		private void ESCForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Check if the form handled this message
			MessageBox.Show("ESCForm_KeyDown Event Handled");
			
			if(e.Control && e.KeyCode == Keys.E)
			{
				MessageBox.Show("Ctrl + E key pressed");
				browser.SelectedIndex = 0;
				e.Handled = true;
			}
			if (e.KeyCode == Keys.Enter)
			{
				MessageBox.Show("Enter key pressed");
				HandleEnterKeyDown();
				e.Handled = true;
			}
		}
    
		/// <summary>
		/// Runs two independent checks: unsaved HtmlTabPage changes, then a nonzero
		/// nPluginActiveCount. Answering No to either prompt cancels the close, and a Yes on the
		/// second prompt does not clear a cancel set by the first.
		/// </summary>
		protected void ESCForm_Cancel (object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (this.ChangedWithoutSaving())
			{
				DialogResult result = MessageBox.Show(this.LocRM.GetString("resstrPageDirtyWarning"), APPNAME, MessageBoxButtons.YesNo, 
					MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);

				if (result == DialogResult.No)
				{
					e.Cancel = true;
				}
			}

			Object thisLock = new System.Object();

            lock (thisLock)
            {
                if (nPluginActiveCount > 0)
                {
                    DialogResult result = MessageBox.Show(this.LocRM.GetString("resstrPluginIsActive"), APPNAME, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);

                    if (result == DialogResult.No)
                    {
                        e.Cancel = true;
                    }
                }
            }

		}
		#endregion

		private void HandleEnterKeyDown()
		{
			int nSelected = browser.SelectedIndex;
		}

		/// <summary>
		/// Moves to the next tab and wraps to the first; with three tabs, index 2 goes to 0.
		/// </summary>
		private void HandleTabKeyDown()
		{
			if (browser.SelectedIndex + 1 < browser.TabPages.Count)
			{
				browser.SelectedIndex = browser.SelectedIndex + 1;	
			}
			else
			{
				browser.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Drops plugins with a null identifier or one that PluginExcluder excludes, then keeps one
		/// plugin per identifier: the highest Version, or the first seen when versions are equal.
		/// Hashtable order is not defined, so the rebuilt list is sorted with PluginSorter to give
		/// a stable order.
		/// </summary>
		private void FilterPlugins()
		{
			Hashtable hash = new Hashtable();

			//Remove excluded plugins
			PluginExcluder pe = new PluginExcluder();

			foreach( Wave.UserInterface.Controls.Plugin p in m_plugins )
			{
				if (p.Identifier != null && !pe.IsExcluded(p.Identifier))			
				{
					if(!hash.ContainsKey(p.Identifier))
					{
						hash.Add(p.Identifier, p);
					}
					else
					{
						Wave.UserInterface.Controls.Plugin copy = hash[p.Identifier] as Wave.UserInterface.Controls.Plugin;
						if(p.Version > copy.Version)
						{
							hash[p.Identifier] = p;
						}
					}
				}
		}
		
			m_plugins.Clear();

			ICollection uniquePlugins = hash.Values;
			foreach( Wave.UserInterface.Controls.Plugin p in uniquePlugins )
			{
				m_plugins.Add(p);
			}
		
			PluginSorter ps = new PluginSorter();
			m_plugins.Sort(0, m_plugins.Count, ps);
		}


		// Plugins stored on the system
		private void FindPlugins()
		{
			//Begin  SSO Modification 06/12/2007
			string INITIAL_PLUGIN_FOLDER = m_AssemblyPath + @"\plugins";
			// Packed plugins are the .cab files in the plugins folder beside the executable; if
			// that folder is missing, system_plugins_zipped stays as it was and no plugins are
			// added.
			DirectoryInfo dirInstallable = new DirectoryInfo(INITIAL_PLUGIN_FOLDER);
			//Code Enhancement for Plugin Source Locations
			if (dirInstallable.Exists)
			{
				system_plugins_zipped = dirInstallable.GetFiles("*.cab");
			}
			ESC_PLUGIN_INPUT_FOLDER = INITIAL_PLUGIN_FOLDER;

            //Code Enhancement for Plugin Source Locations
			string ESC_PLUGIN_FOLDER = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
			ESC_PLUGIN_FOLDER += @"\Contoso Ltd\EMBASSY Security Center\plugins";

            //
            // 1_Solve_IOIT_1.5_ESC error while selecting Chrysalis plugin from JRE after 
            // session logoff/logon and window resizing sequence is executed
            //

            if(Directory.Exists(ESC_PLUGIN_FOLDER))
            {
                try
                {
                    // Clears the per-user extraction folder under roaming application data, so
                    // each launch extracts into an empty folder; a failure is only logged.
                    Directory.Delete(ESC_PLUGIN_FOLDER, true);
                }
                catch (Exception esc_exception)
                {
                    
                    // No errors have to be shown. This exception occurs when 
                    // user changed the window during the check in Directory.
                    _PrintError(System.Reflection.MethodBase.GetCurrentMethod().Name.ToCharArray(), 0,
                        esc_exception.Message.ToCharArray());
                }         
            }

			ESC_PLUGIN_OUTPUT_FOLDER = ESC_PLUGIN_FOLDER;
			//End  SSO Modification 06/12/2007

			if (system_plugins_zipped != null)
			{
                //Code Enhancement for Plugin Source Locations
				foreach(System.IO.FileInfo fi in system_plugins_zipped)
				{
					try
					{
						// Strips the last ".cab" without regard to case and keeps only names that
						// then end in ".scp". For example, Foo.scp.cab becomes plugin "Foo.scp"
						// with install path ...\plugins\Foo.scp, while Foo.cab is skipped.
						string filename = fi.Name.Remove(fi.Name.LastIndexOf(".cab", StringComparison.OrdinalIgnoreCase));
                        if(filename.EndsWith(".scp"))
                        {
						string finalInstallPath = fi.FullName.Remove(fi.FullName.LastIndexOf(".cab", StringComparison.OrdinalIgnoreCase));
						Wave.UserInterface.Controls.Plugin plugin = new Wave.UserInterface.Controls.Plugin(finalInstallPath, filename);
						m_plugins.Add(plugin);
               }
					}
					catch (Exception e)
					{
						// A failing package shows its error and the loop goes on with the next
						// file.
						MessageBox.Show(e.Message);
					}
				}
            }
		}
		//Code Enhancement for Plugin Source Locations

		// If the Platform Manager hasn't been owned yet, the user will be prompted to take ownership of their computer.
		// Selecting this plugin by default is better than making the user do it up front.
		private void SelectPlatformManagerPluginIfNeeded(Wave.UserInterface.Controls.BrowserTabPage thePlatformManagerPage)
		{
			try
			{
				// IsTpmOwned turns its own failures into false, so if the COM object cannot be
				// created the platform manager page is selected.
				if(false == IsTpmOwned())
				{
					browser.MovePageSelection(thePlatformManagerPage);
				}
			}
			catch
			{
				// We don't care about exceptions here...
				// If the Platform Manager is not owned, we'll display it upfront...
				// otherwise we just display the home page.
			}
		}

		
		/// <summary>
		/// Creates the platform manager COM object only to read its Owned flag; any exception gives
		/// false. The COM reference is released in finally whether or not the read succeeded.
		/// </summary>
		private bool IsTpmOwned()
		{
            _PrintEnter("IsTpmOwned".ToCharArray(),
                "x".ToCharArray());

			bool bIsOwned = false;
			Interop.TrustedPlatformManager.IPlatformManagerEx tpmUtilities = null;
			try
			{
				tpmUtilities = new Interop.TrustedPlatformManager.CPlatformManagerExClass();
				bIsOwned = tpmUtilities.Owned;
			}
			catch
			{
				bIsOwned = false;
			}
			finally
			{
				if (tpmUtilities != null)
				{
                    Marshal.ReleaseComObject(tpmUtilities);
				}
			}

            _PrintExit("IsTpmOwned".ToCharArray(),
               "x".ToCharArray());
			return bIsOwned;
		}

		private void LoadBrandedResources(string path)
		{
			try
			{
				// The bitmap is optional; when MyTitleBar.bmp is absent, _myTitleBar stays null
				// and the constructor keeps the designer image.
				if (System.IO.File.Exists(path + @"\MyTitleBar.bmp"))
				{
					// The stream stays open; a GDI+ Bitmap built from a stream needs that stream
					// for as long as the Bitmap lives.
					System.IO.FileStream fs = new FileStream(path + @"\MyTitleBar.bmp", FileMode.Open, FileAccess.Read);
					this._myTitleBar = new Bitmap(fs);
				}
			}
			catch(Exception ex)
			{
				// A load error is reported but not rethrown, so the form is still built with the
				// default title image.
				MessageBox.Show(ex.Source + "\n" + ex.Message + "\n" + ex.StackTrace, APPNAME);
			}
		}

		// Determine if the form has pages that have been changed but not saved
		private bool ChangedWithoutSaving()
		{
			// Only HtmlTabPages can be dirty here; control-based tabs never count as unsaved.
			foreach (Wave.UserInterface.Controls.BrowserTabPage tab in browser.TabPages)
			{
				Wave.UserInterface.Controls.HtmlTabPage page = tab as Wave.UserInterface.Controls.HtmlTabPage;
				if (page != null && page._dirty)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Handles four kinds of page messages: "UpdateTPMState" refreshes the status bar;
		/// "PluginStartProcess" and "PluginEndProcess" raise or lower nPluginActiveCount and switch
		/// the wait cursor and the tab control's Enabled state; any message containing "pluginId="
		/// selects a tab by identifier. Other messages are ignored.
		/// </summary>
		private void HandlePageSentMessage(Wave.UserInterface.Controls.BrowserTabControl sender, string message)
		{
			// The TPM state has been changed remotely (by another plugin on the system)
			// Verify that it has actually been changed and then update this form
			// if needed.
            _PrintEnter("HandlePageSentMessage".ToCharArray(),
                "x".ToCharArray());

			if(message.Equals("UpdateTPMState"))
			{
				_Print("HandlePageSentMessage".ToCharArray(),
                    "UpdateTPMState - start".ToCharArray());
                m_statusBar.UpdateTpmStatus();
                _Print("HandlePageSentMessage".ToCharArray(),
                    "UpdateTPMState - finish".ToCharArray());
			} 
			
			else if (message.Equals("PluginStartProcess"))
			{
                //Begin SSO Modification 26/05/2008

                // MultiThreading concept added to fix the plugin behaviour
                // issues regarding calling one plugin from another while it is extracting files

                _Print("HandlePageSentMessage".ToCharArray(),
                    "PluginStartProcess - start".ToCharArray());

                Object thisLock = new System.Object();

                lock (thisLock)
                {
                    nPluginActiveCount++;

                    this.browser.Cursor = Cursors.WaitCursor;
                    try
                    {
                        Form parentform = this.TopLevelControl.FindForm();
                        parentform.Cursor = Cursors.WaitCursor;

                        // The tab control stays disabled until a PluginEndProcess message arrives;
                        // the re-enable there does not depend on the counter's value.
                        this.browser.Enabled = false;
                    }
                    catch
                    {
                        _Print(System.Reflection.MethodBase.GetCurrentMethod().Name.ToCharArray(),
                            "Exception caught while setting Wait Cursor".ToCharArray());
                    }
                }

                _Print("nPluginActiveCount = ".ToCharArray(),
                    nPluginActiveCount.ToString().ToCharArray());

                _Print("HandlePageSentMessage".ToCharArray(),
                    "PluginStartProcess - finish".ToCharArray());
            }
            else if(message.Equals("PluginEndProcess"))
            {
                _Print("HandlePageSentMessage".ToCharArray(),
                    "PluginEndProcess - start".ToCharArray());

                Object thisLock = new System.Object();

                lock (thisLock)
                {
                    nPluginActiveCount--;

                    //Begin Bug(ESC-323)Resolution
                    try
                    {
                        Form parentform = this.TopLevelControl.FindForm();
                        parentform.Cursor = Cursors.Default;

                        this.browser.Enabled = true;
                        this.browser.Cursor = Cursors.Default;
                    }
                    catch
                    {
                        _Print(System.Reflection.MethodBase.GetCurrentMethod().Name.ToCharArray(),
                            "Exception caught while setting Default Cursor".ToCharArray());
                    }
                    //End Bug(ESC-323)Resolution
                }

                _Print("nPluginActiveCount = ".ToCharArray(),
                    nPluginActiveCount.ToString().ToCharArray());

                _Print("HandlePageSentMessage".ToCharArray(),
                    "PluginEndProcess - finish".ToCharArray());

                //End SSO Modification 26/05/2008
            }

            else if (message.Contains("pluginId="))
            {
                // The message must split into exactly two parts: "pluginId=Home Pages Plugin"
                // selects that page, while "pluginId=a=b" gives three parts and is ignored.
                string[] splitArray = message.Split("=".ToCharArray());
                if (2 == splitArray.Length)
                {
                    Wave.UserInterface.Controls.BrowserTabPage page = browser.FindPageByIdentifier(splitArray[1]);
                    if (null != page)
                    {
                        browser.MovePageSelection(page);
                    }
                }
            }

            _PrintExit("HandlePageSentMessage".ToCharArray(),
                "x".ToCharArray());

		}
        #region Registration
		/// <summary>
		/// Wraps each plugin in PluginProperties and boxes it into an object because RegisterPlugin
		/// takes it by ref. A result of -1 marks the plugin Excluded, to be removed later by
		/// FilterExcludedPlugins. Exceptions propagate to ESCForm_Shown.
		/// </summary>
		private void RegisterPlugins()
		{
			try
			{
				if(null == m_PluginManager)
				{
					m_PluginManager = new PluginManager();
				}

				for(int i = 0; i < m_plugins.Count; ++i)
				{
					Wave.UserInterface.Controls.PluginProperties p = new Wave.UserInterface.Controls.PluginProperties((Wave.UserInterface.Controls.Plugin)(m_plugins[i]));
					object t = p;
					int retVal = m_PluginManager.RegisterPlugin(ref t);
					if(-1 == retVal)
					{
						((Wave.UserInterface.Controls.Plugin)(m_plugins[i])).Excluded = true;
					}
				}
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		private void ExcludePlugins()
		{
			try
			{
				if(null == m_PluginManager)
				{
					m_PluginManager = new PluginManager();
				}

				for(int i = 0; i < m_plugins.Count; ++i)
				{
					Wave.UserInterface.Controls.PluginProperties p = new Wave.UserInterface.Controls.PluginProperties((Wave.UserInterface.Controls.Plugin)(m_plugins[i]));
					object t = p;
					// Runs after RegisterPlugins, so a plugin may already be flagged; this step
					// can only add flags, never clear them.
					int retVal = m_PluginManager.IsPluginToBeExcluded(ref t);
					// Apps can return any value, not just 0 or 1.
					// We're checking for any non-zero values.
					if(0 != retVal)
					{
						((Wave.UserInterface.Controls.Plugin)(m_plugins[i])).Excluded = true;
					}
				}
			}
			catch(Exception e)
			{
				throw e;
			}
		}

		/// <summary>
		/// Same dedupe and sort as FilterPlugins, but keyed on the Excluded flag. It relies on
		/// FilterPlugins having removed null identifiers, because Hashtable.Add throws on a null
		/// key.
		/// </summary>
		private void FilterExcludedPlugins()
		{
			Hashtable hash = new Hashtable();

			foreach( Wave.UserInterface.Controls.Plugin p in m_plugins )
			{
				if(!p.Excluded)
				{
					if(!hash.ContainsKey(p.Identifier))
					{
						hash.Add(p.Identifier, p);
					}
					else
					{
						Wave.UserInterface.Controls.Plugin copy = hash[p.Identifier] as Wave.UserInterface.Controls.Plugin;
						if(p.Version > copy.Version)
						{
							hash[p.Identifier] = p;
						}
					}
				}
			}
			
			m_plugins.Clear();

			ICollection uniquePlugins = hash.Values;
			foreach( Wave.UserInterface.Controls.Plugin p in uniquePlugins )
			{
				m_plugins.Add(p);
			}
		
			PluginSorter ps = new PluginSorter();
			m_plugins.Sort(0, m_plugins.Count, ps);
		}
        #endregion

		/// <summary>
		/// Matches on Identifier, not on a title; it skips excluded plugins and returns the first
		/// match, or null if there is none.
		/// </summary>
		private Wave.UserInterface.Controls.Plugin FindPluginByTitle(string strId)
		{
			foreach (Wave.UserInterface.Controls.Plugin p in m_plugins)
			{
				if (!p.Excluded)
				{
					if (p.Identifier == strId)
					{
						return p;
					}
				}
			}
			return null;
		}

		//DPB Migration 01/31/2007
		private Wave.UserInterface.Controls.BrowserTabControl.Positions GetBrowserOrientation()
		{
			// Called from InitializeComponent: tabs sit on the left, or on the right for a
			// right-to-left current culture.
			Wave.UserInterface.Controls.BrowserTabControl.Positions theOrientation = Wave.UserInterface.Controls.BrowserTabControl.Positions.Left;
			if (Common.IsRTLCulture(System.Globalization.CultureInfo.CurrentCulture))
			{
				theOrientation = Wave.UserInterface.Controls.BrowserTabControl.Positions.Right;
			}
			return theOrientation;
		}
		//End DPB Migration 01/31/2007
	}
}
