/*
 * Shows TPM state in a status bar as pairs of text and icon panels. Three tri-state fields hold
 * the locked, enabled and owned results, where -1 means unknown, 0 no and 1 yes. GetTpmStatus
 * fills them from two COM objects, and the constructor and UpdateTpmStatus turn them into panels:
 * the lock pair alone after the title pair when locked, otherwise the enabled and owned pairs. A
 * timer started from a registry interval calls UpdateTpmStatus to clear and rebuild the panels.
 * When Common.IsMSCAPI() is true, no query runs, updates return at once and most texts and icons
 * stay unset.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Resources;
using System.Reflection;
using System.IO;

using Interop.TrustedPlatformManager;
using Interop.TrustedPlatformUtil;

namespace Wave.SecurityCenter
{
	/// <summary>
	/// StatusIndicator provides an inline tray for the display of TPM status information
	/// </summary>
	public class StatusIndicator : System.Windows.Forms.StatusBar
	{
		#region log functions

		/// <summary>
		/// Native logging entry points; every call in this class passes the function name and a
		/// message as character arrays built with ToCharArray.
		/// </summary>
		[DllImport("Quarodor_ESC_Logging.dll", EntryPoint="_PrintError")]
		public extern static void _PrintError(char [] function, int linenumber, char [] formatstring);

		[DllImport("Quarodor_ESC_Logging.dll", EntryPoint="_PrintEnter")]
		public extern static void _PrintEnter(char [] function, char [] formatstring);

		[DllImport("Quarodor_ESC_Logging.dll", EntryPoint="_PrintExit")]
		public extern static void _PrintExit(char [] function, char [] formatstring);

		[DllImport("Quarodor_ESC_Logging.dll", EntryPoint="_Print")]
		public extern static void _Print(char [] function, char [] formatstring);

		#endregion

		/// <summary>
		/// Each status is a label panel followed by an icon panel; the fields are kept so
		/// UpdateTpmStatus can re-add the same objects after clearing.
		/// </summary>
		protected StatusBarPanel m_panelTitle;
		protected StatusBarPanel m_panelTitleIcon;
		protected StatusBarPanel m_panelEnabled;
		protected StatusBarPanel m_panelEnabledStatus;
		protected StatusBarPanel m_panelOwner;
		protected StatusBarPanel m_panelOwnerStatus;
		protected StatusBarPanel m_panelLocked;
		protected StatusBarPanel m_panelLockedStatus;
		private System.Windows.Forms.Timer timer1;
		private System.ComponentModel.IContainer components;


		/// <summary>
		/// Tri-state results: -1 unknown or query failed, 0 false, 1 true; reset and filled by
		/// GetTpmStatus and GetLockedState.
		/// </summary>
		protected int m_nEnabled = -1;
		protected int m_nOwned	= -1;
		protected int m_nLocked = -1;

		/// <summary>
		/// Construct status indicator
		/// Display TPM ownership, enabled and activated status
		/// </summary>
		public StatusIndicator()
		{
			// GetString looks up the localized texts; a name with no resource yields null and the
			// panel shows no text.
			ResourceManager rm = new ResourceManager("Wave.SecurityCenter.Resource1",
				this.GetType().Assembly);
			// Read once here; the constructor uses it to skip texts, tooltips and most icons in
			// that mode.
			bool isMSCAPI = Common.IsMSCAPI();

			components = new System.ComponentModel.Container();
			// The timer joins components, so Dispose releases it with the container.
			timer1 = new System.Windows.Forms.Timer(this.components);
			timer1.Tick += new EventHandler(timer1_Tick);
			this.Click += new EventHandler(this.OnClick);
			this.SizingGrip = false;
			// StandardClick makes the control raise Click, which OnClick handles with no action.
			this.SetStyle(ControlStyles.StandardClick, true);
			this.UpdateStyles();
			// 
			// TPMTitle
			// 
			m_panelTitle = new StatusBarPanel();
			m_panelTitleIcon = new StatusBarPanel();
			m_panelEnabled = new StatusBarPanel();
			m_panelEnabledStatus = new StatusBarPanel();
			m_panelOwner = new StatusBarPanel();
			m_panelOwnerStatus = new StatusBarPanel();
			m_panelLocked = new StatusBarPanel();
			m_panelLockedStatus = new StatusBarPanel();
			m_panelTitle.BorderStyle = StatusBarPanelBorderStyle.None;
			m_panelTitle.Alignment = HorizontalAlignment.Right;
			m_panelTitle.AutoSize = StatusBarPanelAutoSize.Contents;
			if (!isMSCAPI)
				m_panelTitle.Text = rm.GetString("resstrTPMSecurityChipStatus");

			//
			// TPMTitleIcon
			//
			m_panelTitleIcon.BorderStyle = StatusBarPanelBorderStyle.None;
			m_panelTitleIcon.AutoSize = StatusBarPanelAutoSize.Contents;
			if (!isMSCAPI)
				m_panelTitleIcon.ToolTipText = rm.GetString("resstrTPMSecurityChipStatusToolTip"); 

			// Any failure loading or setting the blue title icon is swallowed, leaving the title
			// panel without an icon.
			try
			{
				Assembly asm = Assembly.GetExecutingAssembly();
				Stream ioStream = asm.GetManifestResourceStream("Wave.SecurityCenter.blue.ico");
				Icon icon = new Icon(ioStream);
				if (!isMSCAPI)
					m_panelTitleIcon.Icon = icon;
			} 
			catch 
			{
			}
			// 
			// TPMEnabled
			//
			Icon iconGreen = null;
			Icon iconRed = null;
			Icon iconYellow = null;
			// Icons load in order; if one fails, those before it stay set and the rest stay null,
			// so a null icon leaves its status panel blank.
			try
			{
				Assembly asm = Assembly.GetExecutingAssembly();

				Stream ioStream = asm.GetManifestResourceStream("Wave.SecurityCenter.green.ico");
				iconGreen = new Icon(ioStream);

				ioStream = asm.GetManifestResourceStream("Wave.SecurityCenter.red.ico");
				iconRed = new Icon(ioStream);

				ioStream = asm.GetManifestResourceStream("Wave.SecurityCenter.yellow.ico");
				iconYellow = new Icon(ioStream);
			} 
			catch 
			{
			}

			m_panelEnabled.BorderStyle = StatusBarPanelBorderStyle.None;
			m_panelEnabled.Alignment = HorizontalAlignment.Right;
			m_panelEnabled.AutoSize = StatusBarPanelAutoSize.Contents;
			m_panelEnabledStatus.BorderStyle = StatusBarPanelBorderStyle.None;
			m_panelEnabledStatus.AutoSize = StatusBarPanelAutoSize.Contents;

			//
			// TPMLocked
			// 
			m_panelLocked.BorderStyle = StatusBarPanelBorderStyle.None;
			if (!isMSCAPI)
				m_panelLocked.Text = rm.GetString("resstrTPMLocked");
			m_panelLocked.Alignment = HorizontalAlignment.Right;
			m_panelLocked.AutoSize = StatusBarPanelAutoSize.Contents;
			m_panelLockedStatus.Icon = iconRed;
			m_panelLockedStatus.BorderStyle = StatusBarPanelBorderStyle.None;
			m_panelLockedStatus.AutoSize = StatusBarPanelAutoSize.Contents;
			//
			// TPMOwned
			//
			m_panelOwner.BorderStyle = StatusBarPanelBorderStyle.None;
			if (!isMSCAPI)
				m_panelOwner.Text = rm.GetString("resstrTPMOwned");
			m_panelOwner.Alignment = HorizontalAlignment.Right;
			m_panelOwner.AutoSize = StatusBarPanelAutoSize.Contents;
			m_panelOwnerStatus.BorderStyle = StatusBarPanelBorderStyle.None;
			m_panelOwnerStatus.AutoSize = StatusBarPanelAutoSize.Contents;

			// Title pair goes first; the remaining pairs are added after the query decides which
			// apply.
			Panels.Add(m_panelTitle);
			Panels.Add(m_panelTitleIcon);

			// get status information of TPM
			GetTpmStatus();
			// Retries once when nothing is locked yet both other results are unknown, as after an
			// exception in the platform query; in MSCAPI mode GetTpmStatus returns at once, so
			// this condition holds and the second call also does nothing.
			if (m_nLocked != 1 && m_nOwned == -1 && m_nEnabled == -1)
			{
				// there might be some problem with Microsoft TPM driver that gives
				// "fudged" information. Retry once
				GetTpmStatus();
			}
			// Locked: only the lock pair is shown, since GetTpmStatus skips the enabled and owned
			// queries in that case.
			if (m_nLocked == 1)
			{
				if (!isMSCAPI)
					m_panelTitleIcon.ToolTipText = rm.GetString("resstrTPMSecurityChipLockedToolTip"); 
				Panels.Add(m_panelLocked);
				Panels.Add(m_panelLockedStatus);
			}
			else
			{
				if (!isMSCAPI)
				{
					// Unknown (-1) and not enabled (0) display the same way, as disabled with a
					// red icon.
					switch (m_nEnabled)
					{
						case -1:
							m_panelEnabledStatus.Icon = iconRed;
							m_panelEnabled.Text = rm.GetString("resstrTPMDisabled");
							break;
						case 0:
							m_panelEnabledStatus.Icon = iconRed;
							m_panelEnabled.Text = rm.GetString("resstrTPMDisabled");
							break;
						case 1:
							m_panelEnabledStatus.Icon = iconGreen;
							m_panelEnabled.Text = rm.GetString("resstrTPMEnabled");
							break;
					}
				}
				if (!isMSCAPI)
				{
					switch (m_nOwned)
					{
						case -1:
							m_panelOwner.Text = rm.GetString("resstrTPMNotOwned");
							m_panelOwnerStatus.Icon = iconRed;
							break;
						case 0:
							m_panelOwner.Text = rm.GetString("resstrTPMNotOwned");
							m_panelOwnerStatus.Icon = iconRed;
							break;
						case 1:
							m_panelOwner.Text = rm.GetString("resstrTPMOwned");
							m_panelOwnerStatus.Icon = iconGreen;
							break;
					}
				}
				Panels.Add(m_panelEnabled);
				Panels.Add(m_panelEnabledStatus);
				Panels.Add(m_panelOwner);
				Panels.Add(m_panelOwnerStatus);
			}
			this.ShowPanels = true;

			RegistryKey localKey = Registry.LocalMachine;
			// OpenSubKey returns null when the key is absent, in which case no timer runs.
			localKey = localKey.OpenSubKey(@"SOFTWARE\Wave Systems Corp.\EMBASSY Security Center");
			if (localKey != null)
			{
				// The refresh value must be stored as a DWORD, which arrives as int, and be
				// positive; it is in milliseconds, so 5000 rebuilds the panels every five seconds,
				// while any other type or a value of zero or less leaves the timer off.
				object val = localKey.GetValue("Statusbar Refresh");
				if( val is int )
				{
					int refreshInterval = (int) val;

					if( refreshInterval > 0 )
					{
						timer1.Interval = refreshInterval;
						timer1.Start();
					}
				}

				localKey.Close();
			}
		}

		/// <summary>
		/// Get infomation of TPM such as enabled, activated, owned and locked
		/// </summary>
		protected void GetTpmStatus()
		{
			// In MSCAPI mode the fields keep whatever values they had, -1 from their initializers
			// if never queried.
			if (Common.IsMSCAPI())
				return;

			_PrintEnter("GetTpmStatus".ToCharArray(),"x".ToCharArray());
			// Reset first so any query that fails or is skipped shows as unknown rather than a
			// stale value.
			m_nEnabled = -1; m_nOwned = -1; m_nLocked = -1;
			GetLockedState(); //Locked
			// A locked chip returns here with enabled and owned still -1; a lock query that failed
			// (-1) does not stop the rest.
			if (m_nLocked == 1) 
			{
				_PrintExit("GetTpmStatus".ToCharArray(),"x".ToCharArray());
				return; // no point in asking for other status bar information
			}
			IPlatformManagerEx platmgr = null;
			try
			{
				platmgr = new CPlatformManagerExClass();
				// Enabled counts as 1 only when the chip is both enabled and activated.
				if (platmgr.Enabled && platmgr.Activated) 
				{
					m_nEnabled = 1;
				}
				else
				{
					_Print("GetTpmStatus".ToCharArray(),"TPM is not enabled".ToCharArray());
					m_nEnabled = 0;
				}

				if (platmgr.Owned) 
				{
					m_nOwned = 1;
				}
				else
				{
					_Print("GetTpmStatus".ToCharArray(),"TPM is not owned".ToCharArray());
					m_nOwned = 0;
				}
			}
			catch
			{
				_Print("GetTpmStatus".ToCharArray(),"Exception while getting TPM status".ToCharArray());
				// Both go back to unknown even if one was already set before the exception.
				m_nEnabled = -1; m_nOwned = -1;
			}
			finally
			{
				// ReleaseComObject frees the COM object now instead of waiting for garbage
				// collection; the finally runs on success and failure.
				if (platmgr!=null)
					Marshal.ReleaseComObject((platmgr));
			}
			_PrintExit("GetTpmStatus".ToCharArray(),"x".ToCharArray());
		}

		/// <summary>
		/// Update the TPM status included in the status bar
		/// Called by plugins when needed
		/// </summary>
		public void UpdateTpmStatus()
		{
			if (Common.IsMSCAPI())
				return;
			
			// Clearing removes the panels from the bar; the panel objects persist in fields and
			// are re-added below in the same order.
			this.Panels.Clear();

			Icon iconGreen = null;
			Icon iconRed = null;
			Icon iconYellow = null;
			ResourceManager rm = new ResourceManager("Wave.SecurityCenter.Resource1",
				this.GetType().Assembly);
			try
			{
				Assembly asm = Assembly.GetExecutingAssembly();

				Stream ioStream = asm.GetManifestResourceStream("Wave.SecurityCenter.green.ico");
				iconGreen = new Icon(ioStream);

				ioStream = asm.GetManifestResourceStream("Wave.SecurityCenter.red.ico");
				iconRed = new Icon(ioStream);

				ioStream = asm.GetManifestResourceStream("Wave.SecurityCenter.Yellow.ico");
				iconYellow = new Icon(ioStream);

			} 
			catch 
			{
			}

			Panels.Add(m_panelTitle);
			Panels.Add(m_panelTitleIcon);

			// get status information of TPM
			GetTpmStatus();
			// Unlike the constructor, this path does not retry the query.
			if (m_nLocked == 1)
			{
				// The locked tooltip is set here and the branch below restores the normal one, so
				// the tooltip follows state changes across ticks.
				m_panelTitleIcon.ToolTipText = rm.GetString("resstrTPMSecurityChipLockedToolTip");
				Panels.Add(m_panelLocked);
				Panels.Add(m_panelLockedStatus);
			}
			else
			{
				m_panelTitleIcon.ToolTipText = rm.GetString("resstrTPMSecurityChipStatusToolTip");
				switch (m_nEnabled)
				{
					case -1:
						m_panelEnabled.Text = rm.GetString("resstrTPMDisabled");
						m_panelEnabledStatus.Icon = iconRed;
						break;
					case 0:
						m_panelEnabled.Text = rm.GetString("resstrTPMDisabled");
						m_panelEnabledStatus.Icon = iconRed;
						break;
					case 1:
						m_panelEnabled.Text = rm.GetString("resstrTPMEnabled");
						m_panelEnabledStatus.Icon = iconGreen;
						break;
				}

				switch (m_nOwned)
				{
					case -1:
						m_panelOwner.Text = rm.GetString("resstrTPMNotOwned");
						m_panelOwnerStatus.Icon = iconRed;
						break;
					case 0:
						m_panelOwner.Text = rm.GetString("resstrTPMNotOwned");
						m_panelOwnerStatus.Icon = iconRed;
						break;
					case 1:
						m_panelOwner.Text = rm.GetString("resstrTPMOwned");;
						m_panelOwnerStatus.Icon = iconGreen;
						break;
				}

				Panels.Add(m_panelEnabled);
				Panels.Add(m_panelEnabledStatus);
				Panels.Add(m_panelOwner);
				Panels.Add(m_panelOwnerStatus);
			}
			this.ShowPanels = true;
		}


		/// <summary>
		/// Check whether the TPM is in locked state
		/// </summary>
		private void GetLockedState()
		{
			_PrintEnter("GetLockedState".ToCharArray(),"x".ToCharArray());
			// Starts unknown so a failure anywhere below leaves -1.
			m_nLocked = -1;
			ITpmUtil tpmUtil = null;

			try
			{
				tpmUtil = new TpmUtilClass();
				if(tpmUtil == null)
				{
					_Print("GetLockedState".ToCharArray(),"Cannot create TpmUtilClass object".ToCharArray());
					_PrintExit("GetLockedState".ToCharArray(),"x".ToCharArray());
					return;
				}
				bool wasLocked = true;  // IsAuthLockOut overwrites this
				// The flag comes back through the ref argument; true maps to 1, false to 0.
				tpmUtil.IsAuthLockOut(ref wasLocked);
				if (wasLocked) 
				{
					_Print("GetLockedState".ToCharArray(),"TPM is locked".ToCharArray());
					m_nLocked = 1;
				}
				else
				{
					m_nLocked = 0;
				}
			}
			catch(Exception)
			{
				_Print("GetLockedState".ToCharArray(),"Exception caught".ToCharArray());
				m_nLocked = -1;
			}
			finally
			{
				if (tpmUtil!=null)
					Marshal.ReleaseComObject(tpmUtil);
				_PrintExit("GetLockedState".ToCharArray(),"x".ToCharArray());
			}
		}


		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only when disposing is true are the container and the timer in it disposed.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// Click handler of the status bar; clicks need no action.
		/// <param name="sender">The object that is sending this event</param>
		/// <param name="e">The EventArgs containing additional parameters.</param>
		/// </summary>
		private void OnClick(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Fires on the UI thread at the registry interval and rebuilds the whole panel set.
		/// </summary>
		private void timer1_Tick(object sender, System.EventArgs e)
		{
			UpdateTpmStatus();
		}
	}
}
