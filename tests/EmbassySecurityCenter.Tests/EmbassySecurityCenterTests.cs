using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Wave.SecurityCenter;
using Wave.UserInterface;
using Wave.UserInterface.Controls;
using Xunit;

namespace EmbassySecurityCenter.Tests
{
	// 008 started as Main starts it; behind the refusing licence check, the window created as Main
	// creates it, on the sample plugins that the build packs into bin/plugins.
	public class EmbassySecurityCenterTests : IDisposable
	{
		const string APPNAME = "EMBASSY Security Center";
		const string plugins = @"SOFTWARE\Wave Systems Corp.\EMBASSY Security Center\Plugins";
		const string settings = @"SOFTWARE\Wave Systems Corp.\EMBASSY Security Center";
		static readonly string bin = Path.GetDirectoryName(typeof(Wave.SecurityCenter.EmbassySecurityCenter).Assembly.Location);
		static readonly string userPlugins = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
			"Contoso Ltd", "EMBASSY Security Center", "plugins");
		readonly string temp = Path.Combine(Path.GetTempPath(), "esc-" + Guid.NewGuid().ToString("N"));
		readonly List<string> extraCabs = new List<string>();

		public EmbassySecurityCenterTests()
		{
			Directory.CreateDirectory(temp);
			Environment.SetEnvironmentVariable("TPM_STATE_FILE", Path.Combine(temp, "tpm-state"));
			Control.CheckForIllegalCrossThreadCalls = false;
			// The samples' descriptors, as their installer writes them
			Describe("HomePages.scp", "Home Pages Plugin", "1.0", 1, "");
			Describe("TrustedDrive.scp", "Trusted Drive Manager", "1.0", 2, "TdmUserInterface.CPluginInfo");
		}

		public void Dispose()
		{
			Registry.LocalMachine.DeleteSubKeyTree(plugins, false);
			foreach (string cab in extraCabs)
				File.Delete(cab);
			Directory.Delete(temp, true);
			Environment.SetEnvironmentVariable("TPM_STATE_FILE", null);
		}

		// The TPM stand-in's state, e.g. "Enabled=1 Activated=1 Owned=0 AuthLockOut=0"
		void Tpm(string state)
		{
			File.WriteAllText(Environment.GetEnvironmentVariable("TPM_STATE_FILE"), state.Replace(' ', '\n'));
		}

		static StatusIndicator StatusBar(Form form)
		{
			foreach (Control control in form.Controls)
				if (control is StatusIndicator)
					return (StatusIndicator)control;
			return null;
		}

		// The status bar's panels: each one's text, and "[icon]" where it shows an icon.
		static List<string> Panels(StatusBar bar)
		{
			List<string> panels = new List<string>();
			foreach (StatusBarPanel panel in bar.Panels)
				panels.Add(panel.Text + (panel.Icon != null ? "[icon]" : ""));
			return panels;
		}

		static void Describe(string file, string identifier, string version, int order, string infoProgId)
		{
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(plugins + @"\" + file))
			{
				key.SetValue("Identifier", identifier);
				key.SetValue("Version", version);
				key.SetValue("Order", order);
				key.SetValue("Container", "Browser");
				key.SetValue("StartPage", "index.htm");
				key.SetValue("InfoProgId", infoProgId);
			}
		}

		static void WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(30);
			while (!condition())
			{
				Assert.True(DateTime.Now < end, "timed out");
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		// The window as Main creates it, once its Shown handler has installed the plugins.
		static Wave.SecurityCenter.EmbassySecurityCenter Open(string pluginId, out BrowserTabControl tabs)
		{
			Wave.SecurityCenter.EmbassySecurityCenter form = pluginId == null
				? new Wave.SecurityCenter.EmbassySecurityCenter() : new Wave.SecurityCenter.EmbassySecurityCenter(pluginId);
			tabs = null;
			foreach (Control control in form.Controls)
				if (control is BrowserTabControl)
					tabs = (BrowserTabControl)control;
			BrowserTabControl browser = tabs;
			WaitFor(() => browser.SelectedTab != null);
			return form;
		}

		static void Close(Wave.SecurityCenter.EmbassySecurityCenter form)
		{
			if (!form.IsDisposed)
				form.Close();
			form.RemovePlugins();
		}

		static List<string> Identifiers(BrowserTabControl tabs)
		{
			List<string> identifiers = new List<string>();
			foreach (BrowserTabPage page in tabs.TabPages)
				identifiers.Add(page.Plugin.Identifier);
			return identifiers;
		}

		// Closes the window, answering each of its questions; returns how many were asked.
		static int CloseAnswering(Form form, string answer)
		{
			return Answering(answer, form.Close);
		}

		// Does the action, answering each of the window's questions or messages; returns how many.
		static int Answering(string answer, Action action)
		{
			int asked = 0;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form open in new List<Form>(OpenForms()))
					if (open.GetType().Name == "MessageBoxForm" && open.Text == APPNAME)
						foreach (Control control in open.Controls)
							if (control is Button && control.Text.Replace("&", "") == answer)
							{
								asked++;
								((Button)control).PerformClick();
							}
			};
			timer.Start();
			action();
			timer.Dispose();
			return asked;
		}

		static IEnumerable<Form> OpenForms()
		{
			Form[] forms = new Form[Application.OpenForms.Count];
			((System.Collections.ICollection)Application.OpenForms).CopyTo(forms, 0);
			return forms;
		}

		[DllImport("libX11")]
		static extern IntPtr XOpenDisplay(IntPtr name);
		[DllImport("libX11")]
		static extern int XCloseDisplay(IntPtr display);
		[DllImport("libX11")]
		static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);
		[DllImport("libX11")]
		static extern int XFree(IntPtr data);

		// The place of a form's X window among the screen's windows, from the bottom.
		static int Stacking(Form form)
		{
			IntPtr display = XOpenDisplay(IntPtr.Zero);
			try
			{
				IntPtr window = form.Handle, root, parent, children;
				int count;
				while (true)
				{
					XQueryTree(display, window, out root, out parent, out children, out count);
					XFree(children);
					if (parent == root)
						break;
					window = parent;
				}
				XQueryTree(display, root, out root, out parent, out children, out count);
				int place = 0;
				while (place < count && Marshal.ReadIntPtr(children, place * IntPtr.Size) != window)
					place++;
				XFree(children);
				return place;
			}
			finally
			{
				XCloseDisplay(display);
			}
		}

		int Start(string log, string viewer, string args)
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "EmbassySecurityCenter.exe") + "\" " + args);
			start.UseShellExecute = false;
			start.EnvironmentVariables["ESC_LOG_FILE"] = log;
			if (viewer != null)
				start.EnvironmentVariables["MONO_HELP_VIEWER"] = viewer;
			using (Process process = Process.Start(start))
			{
				Assert.True(process.WaitForExit(60000));
				return process.ExitCode;
			}
		}

		// A help viewer that writes down the file it is asked to show.
		string Viewer(string shown)
		{
			string viewer = Path.Combine(temp, "viewer.sh");
			File.WriteAllText(viewer, "#!/bin/sh\necho \"$@\" >> '" + shown + "'\n");
			Process.Start("chmod", "+x '" + viewer + "'").WaitForExit();
			return viewer;
		}

		[Fact]
		public void StartEndsQuietlyAtTheRefusingLicenceCheck()
		{
			string log = Path.Combine(temp, "esc.log");
			Assert.Equal(0, Start(log, null, ""));
			string text = File.ReadAllText(log);
			Assert.Contains("Calling AuthSupportAccess - Failure", text);
			Assert.DoesNotContain("Before Calling EmbassySecurityCenter", text);
		}

		[Fact]
		public void HelpSwitchShowsTheHelpFileAndEnds()
		{
			string log = Path.Combine(temp, "esc.log");
			string shown = Path.Combine(temp, "shown.txt");
			Assert.Equal(0, Start(log, Viewer(shown), "/h"));
			Assert.Equal(Path.Combine(bin, "EmbassySecurityCenter.htm"), File.ReadAllText(shown).Trim());
			Assert.False(File.Exists(log) && File.ReadAllText(log).Contains("AuthSupportAccess"));
		}

		[Fact]
		public void TabsAreThePluginCabsByOrderKeepingTheHighestVersionAndHomeIsSelected()
		{
			// A newer build of the home pages, and a cab that no descriptor describes
			foreach (string name in new string[] { "HomePagesNew.scp.cab", "Undescribed.scp.cab" })
			{
				extraCabs.Add(Path.Combine(bin, "plugins", name));
				File.Copy(Path.Combine(bin, "plugins", "HomePages.scp.cab"), extraCabs[extraCabs.Count - 1], true);
			}
			Describe("HomePagesNew.scp", "Home Pages Plugin", "1.2", 3, "");
			BrowserTabControl tabs;
			Wave.SecurityCenter.EmbassySecurityCenter form = Open(null, out tabs);
			try
			{
				Assert.Equal(APPNAME, form.Text);
				Assert.Equal(new List<string> { "Trusted Drive Manager", "Home Pages Plugin" }, Identifiers(tabs));
				Assert.Equal("HomePagesNew.scp", tabs.SelectedTab.Plugin.FileName);
			}
			finally
			{
				Close(form);
			}
		}

		[Fact]
		public void RequestedPluginIsSelected()
		{
			BrowserTabControl tabs;
			Wave.SecurityCenter.EmbassySecurityCenter form = Open("Trusted Drive Manager", out tabs);
			try
			{
				Assert.Equal("Trusted Drive Manager", tabs.SelectedTab.Plugin.Identifier);
			}
			finally
			{
				Close(form);
			}
		}

		[Fact]
		public void ControlPluginSelectedAtStartLetsTheOthersExtractAndTheWindowClose()
		{
			extraCabs.Add(Path.Combine(bin, "plugins", "Calendar.scp.cab"));
			File.Copy(Path.Combine(bin, "plugins", "HomePages.scp.cab"), extraCabs[0], true);
			Describe("Calendar.scp", "Calendar", "1.0", 3, "");
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(plugins + @"\Calendar.scp"))
			{
				key.SetValue("Container", "Control");
				key.SetValue("StartPage", typeof(MonthCalendar).AssemblyQualifiedName);
			}
			BrowserTabControl tabs = null;
			Wave.SecurityCenter.EmbassySecurityCenter form = null;
			Assert.Equal(0, Answering("OK", () => form = Open("Calendar", out tabs)));
			try
			{
				Assert.IsType<ControlTabPage>(tabs.SelectedTab);
				WaitFor(() => tabs.FindPageByIdentifier("Home Pages Plugin").IsUnzipped);
				form.Close();
				Assert.True(form.IsDisposed);
			}
			finally
			{
				Close(form);
			}
		}

		[Fact]
		public void PluginExcludedInTheRegistryOrHiddenByItsInfoClassHasNoTab()
		{
			Registry.LocalMachine.CreateSubKey(plugins + @"\Exclusions\trusted drive manager").Close();
			BrowserTabControl tabs;
			Wave.SecurityCenter.EmbassySecurityCenter form = Open(null, out tabs);
			try
			{
				Assert.Equal(new List<string> { "Home Pages Plugin" }, Identifiers(tabs));
			}
			finally
			{
				Close(form);
			}
			// With no drive, the drive plugin's CPluginInfo hides it
			Registry.LocalMachine.DeleteSubKeyTree(plugins + @"\Exclusions");
			string state = Path.Combine(temp, "wmi-state.xml");
			File.WriteAllText(state, "<WmiState />");
			Environment.SetEnvironmentVariable("WMI_STATE_FILE", state);
			TdmProxy.TDrive.RefreshAll();
			try
			{
				form = Open(null, out tabs);
				Assert.Equal(new List<string> { "Home Pages Plugin" }, Identifiers(tabs));
			}
			finally
			{
				Environment.SetEnvironmentVariable("WMI_STATE_FILE", null);
				Close(form);
			}
		}

		[Fact]
		public void PagesAreExtractedIntoTheUsersFolderAndRemovedAtExit()
		{
			// A damaged cabinet, first in the tabs' order
			extraCabs.Add(Path.Combine(bin, "plugins", "Damaged.scp.cab"));
			File.WriteAllText(extraCabs[0], "not a cabinet");
			Describe("Damaged.scp", "Damaged", "1.0", 0, "");
			BrowserTabControl tabs;
			Wave.SecurityCenter.EmbassySecurityCenter form = Open(null, out tabs);
			try
			{
				Assert.True(tabs.SelectedTab.IsUnzipped);
				Assert.True(File.Exists(tabs.SelectedTab.Url));
				Assert.True(File.Exists(Path.Combine(userPlugins, "HomePages.scp", "index.htm")));
				Assert.True(File.Exists(Path.Combine(userPlugins, "common", "common.css")));
				// The other pages in the background
				WaitFor(() => tabs.FindPageByIdentifier("Trusted Drive Manager").IsUnzipped);
				Assert.True(File.Exists(Path.Combine(userPlugins, "TrustedDrive.scp", "index.htm")));
				Assert.False(tabs.FindPageByIdentifier("Damaged").IsUnzipped);
			}
			finally
			{
				Close(form);
			}
			Assert.False(Directory.Exists(userPlugins));
		}

		[Fact]
		public void PageMessagesDisableTheBrowserAndSwitchTabs()
		{
			BrowserTabControl tabs;
			Wave.SecurityCenter.EmbassySecurityCenter form = Open(null, out tabs);
			try
			{
				HtmlTabPage page = (HtmlTabPage)tabs.SelectedTab;
				page.SendMessage("PluginStartProcess");
				Assert.False(tabs.Enabled);
				Assert.Equal(Cursors.WaitCursor, form.Cursor);
				page.SendMessage("PluginEndProcess");
				Assert.True(tabs.Enabled);
				Assert.Equal(Cursors.Default, form.Cursor);
				page.SendMessage("pluginId=Trusted Drive Manager");
				Assert.Equal("Trusted Drive Manager", tabs.SelectedTab.Plugin.Identifier);
				((HtmlTabPage)tabs.SelectedTab).SendMessage("pluginId=Nothing Such");
				Assert.Equal("Trusted Drive Manager", tabs.SelectedTab.Plugin.Identifier);
			}
			finally
			{
				Close(form);
			}
		}

		[Fact]
		public void ClosingAsksWhileAPageIsDirtyOrAPluginActiveAndNoKeepsTheWindow()
		{
			BrowserTabControl tabs;
			Wave.SecurityCenter.EmbassySecurityCenter form = Open(null, out tabs);
			HtmlTabPage page = (HtmlTabPage)tabs.SelectedTab;
			try
			{
				page.Dirty = true;
				Assert.Equal(1, CloseAnswering(form, "No"));
				Assert.False(form.IsDisposed);
				page.Dirty = false;
				page.SendMessage("PluginStartProcess");
				Assert.Equal(1, CloseAnswering(form, "No"));
				Assert.False(form.IsDisposed);
				page.SendMessage("PluginEndProcess");
				page.Dirty = true;
				Assert.Equal(1, CloseAnswering(form, "Yes"));
				Assert.True(form.IsDisposed);
			}
			finally
			{
				Close(form);
			}
		}

		[Fact]
		public void F1ShowsTheHelpFile()
		{
			string shown = Path.Combine(temp, "shown.txt");
			Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", Viewer(shown));
			BrowserTabControl tabs;
			Wave.SecurityCenter.EmbassySecurityCenter form = Open(null, out tabs);
			try
			{
				Message f1 = Message.Create(form.Handle, 0x0100, (IntPtr)Keys.F1, IntPtr.Zero);
				Assert.True(form.PreFilterMessage(ref f1));
				WaitFor(() => File.Exists(shown));
				Assert.Equal(Path.Combine(bin, "EmbassySecurityCenter.htm"), File.ReadAllText(shown).Trim());
			}
			finally
			{
				Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", null);
				Close(form);
			}
		}

		[Fact]
		public void SecondStartBringsTheRunningWindowForward()
		{
			string log = Path.Combine(temp, "first.log");
			string secondLog = Path.Combine(temp, "second.log");
			Environment.SetEnvironmentVariable("ESC_LOG_FILE", log);
			Assert.True(SingleApplication.Run());
			// A branded splash beside the program
			using (Bitmap splash = new Bitmap(40, 30))
				splash.Save(Path.Combine(temp, "MySplash.bmp"), ImageFormat.Bmp);
			SplashScreen.BrandedResourcePath = temp;
			SplashScreen.ShowSplashScreen();
			Assert.Equal(new Size(40, 30), SplashScreen.SplashForm.ClientSize);
			Wave.SecurityCenter.EmbassySecurityCenter form = new Wave.SecurityCenter.EmbassySecurityCenter();
			SplashScreen.SplashForm.Owner = form;
			// Another window in front of the security center's
			Form cover = new Form();
			Process second = null;
			bool raised = false;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 200;
			timer.Tick += delegate
			{
				if (second == null)
				{
					cover.Show();
					ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "EmbassySecurityCenter.exe") + "\"");
					start.UseShellExecute = false;
					start.EnvironmentVariables["ESC_LOG_FILE"] = secondLog;
					second = Process.Start(start);
				}
				else if (second.HasExited && File.ReadAllText(log).Contains("BringForward: " + APPNAME)
					|| second.StartTime < DateTime.Now.AddSeconds(-60))
				{
					timer.Stop();
					raised = Stacking(form) > Stacking(cover);
					form.Close();
				}
			};
			timer.Start();
			try
			{
				SingleApplication.Run(form);
			}
			finally
			{
				cover.Dispose();
				form.RemovePlugins();
				SingleApplication.Exit();
				Environment.SetEnvironmentVariable("ESC_LOG_FILE", null);
			}
			Assert.True(second.HasExited);
			Assert.Equal(0, second.ExitCode);
			Assert.Contains("BringForward: " + APPNAME, File.ReadAllText(log));
			Assert.True(raised);
			// The second start ends before the licence check
			Assert.False(File.Exists(secondLog) && File.ReadAllText(secondLog).Contains("AuthSupportAccess"));
		}

		[Fact]
		public void StatusBarShowsTheTpmStateWithIconsAndToolTip()
		{
			BrowserTabControl tabs;
			Tpm("Enabled=1 Activated=1 Owned=1 AuthLockOut=0");
			Wave.SecurityCenter.EmbassySecurityCenter form = Open(null, out tabs);
			try
			{
				Assert.Equal(new List<string> { "Security chip:", "[icon]", "Enabled", "[icon]", "Owned", "[icon]" }, Panels(StatusBar(form)));
				Assert.Equal("The state of the computer's security chip (TPM)", StatusBar(form).Panels[1].ToolTipText);
			}
			finally
			{
				Close(form);
			}
			// Locked out, only the lock is shown
			Tpm("Enabled=1 Activated=1 Owned=1 AuthLockOut=1");
			form = Open(null, out tabs);
			try
			{
				Assert.Equal(new List<string> { "Security chip:", "[icon]", "Locked", "[icon]" }, Panels(StatusBar(form)));
				Assert.StartsWith("The security chip is locked", StatusBar(form).Panels[1].ToolTipText);
			}
			finally
			{
				Close(form);
			}
		}

		[Fact]
		public void UpdateTpmStateMessageShowsTheChangedState()
		{
			BrowserTabControl tabs;
			Tpm("Enabled=1 Activated=0 Owned=0 AuthLockOut=0");
			Wave.SecurityCenter.EmbassySecurityCenter form = Open(null, out tabs);
			try
			{
				Assert.Equal(new List<string> { "Security chip:", "[icon]", "Disabled", "[icon]", "Not owned", "[icon]" }, Panels(StatusBar(form)));
				Tpm("Enabled=1 Activated=1 Owned=1 AuthLockOut=0");
				((HtmlTabPage)tabs.SelectedTab).SendMessage("UpdateTPMState");
				Assert.Equal(new List<string> { "Security chip:", "[icon]", "Enabled", "[icon]", "Owned", "[icon]" }, Panels(StatusBar(form)));
				// The title icon's tooltip follows the lock
				Tpm("Enabled=1 Activated=1 Owned=1 AuthLockOut=1");
				((HtmlTabPage)tabs.SelectedTab).SendMessage("UpdateTPMState");
				Assert.StartsWith("The security chip is locked", StatusBar(form).Panels[1].ToolTipText);
				Tpm("Enabled=1 Activated=1 Owned=1 AuthLockOut=0");
				((HtmlTabPage)tabs.SelectedTab).SendMessage("UpdateTPMState");
				Assert.Equal("The state of the computer's security chip (TPM)", StatusBar(form).Panels[1].ToolTipText);
			}
			finally
			{
				Close(form);
			}
		}

		[Fact]
		public void StatusBarRefreshesAtTheIntervalSetInTheRegistry()
		{
			BrowserTabControl tabs;
			Tpm("Enabled=1 Activated=1 Owned=1 AuthLockOut=0");
			using (RegistryKey key = Registry.LocalMachine.CreateSubKey(settings))
				key.SetValue("Statusbar Refresh", 100);
			Wave.SecurityCenter.EmbassySecurityCenter form = Open(null, out tabs);
			StatusIndicator bar = StatusBar(form);
			try
			{
				Tpm("Enabled=1 Activated=1 Owned=1 AuthLockOut=1");
				WaitFor(() => Panels(bar).Contains("Locked"));
			}
			finally
			{
				// The window leaves its controls to the process's end: stop the timer
				bar.Dispose();
				Close(form);
				using (RegistryKey key = Registry.LocalMachine.CreateSubKey(settings))
					key.DeleteValue("Statusbar Refresh");
			}
		}

		[Fact]
		public void PlatformManagerIsSelectedWithoutHomePagesOnlyWhileTheTpmIsNotOwned()
		{
			Registry.LocalMachine.DeleteSubKeyTree(plugins + @"\HomePages.scp");
			extraCabs.Add(Path.Combine(bin, "plugins", "PlatformManager.scp.cab"));
			File.Copy(Path.Combine(bin, "plugins", "HomePages.scp.cab"), extraCabs[0], true);
			Describe("PlatformManager.scp", APPNAME, "1.0", 3, "");
			BrowserTabControl tabs;
			Tpm("Enabled=1 Activated=1 Owned=0 AuthLockOut=0");
			Wave.SecurityCenter.EmbassySecurityCenter form = Open(null, out tabs);
			try
			{
				Assert.Equal(APPNAME, tabs.SelectedTab.Plugin.Identifier);
			}
			finally
			{
				Close(form);
			}
			// Owned: the first tab stays selected
			Tpm("Enabled=1 Activated=1 Owned=1 AuthLockOut=0");
			form = Open(null, out tabs);
			try
			{
				Assert.Equal("Trusted Drive Manager", tabs.SelectedTab.Plugin.Identifier);
			}
			finally
			{
				Close(form);
			}
		}
	}
}
