using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using TdmProxy;
using TdmUserInterface;
using Xunit;

namespace TdmPrebootUpdate.Tests
{
	// TdmPbUpdate started as the reminder starts it, on a copy of the WMI stand-in's sample state
	// (drive SED0A1B2C3 initialized, administrator root with Admin#2024). The test sees each form
	// as it opens (the tray icon's balloon, the administrator dialog, the message boxes) on a timer
	// of the program's own thread, and clicks the tray icon by sending its window the message the
	// system tray sends it.
	public class TdmPbUpdateTests : IDisposable
	{
		const string server = @"CLSID\{5E656A7A-6072-4b09-9417-A278BD2C1432}\InProcServer32";
		const string run = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
		const int leftButtonUp = 0x202, rightButtonUp = 0x205;
		static readonly string bin = Path.GetDirectoryName(typeof(TDrive).Assembly.Location);
		readonly string file = Path.Combine(Path.GetTempPath(), "tdmpbupdate-" + Guid.NewGuid().ToString("N") + ".xml");
		readonly List<string> messages = new List<string>();

		void State(Action<XElement> drive)
		{
			XElement state = XElement.Load(Path.Combine(bin, "wmi-state.sample.xml"));
			drive(state.Elements("Drive").First());
			state.Save(file);
			Environment.SetEnvironmentVariable("WMI_STATE_FILE", file);
			TDrive.RefreshAll();
			TDriveCache.refresh();
			// The stand-in writes the registry cache that TDriveCache reads, as the drive service does.
			TDrive.GetTrustedDrives(10);
		}

		bool Pending()
		{
			return XElement.Load(file).Elements("Drive").First().Attribute("PrebootPending") != null;
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("WMI_STATE_FILE", null);
			TDrive.RefreshAll();
			TDriveCache.refresh();
			File.Delete(file);
			Registry.ClassesRoot.DeleteSubKeyTree(server.Remove(server.LastIndexOf('\\')), false);
			using (RegistryKey key = Registry.LocalMachine.OpenSubKey(run, true))
				if (key != null)
					key.DeleteValue("PrebootUpdateReminder", false);
		}

		static string Text(string name)
		{
			return HelperClass.GetStringProperty(name, null);
		}

		static List<Form> OpenForms()
		{
			Form[] forms = new Form[Application.OpenForms.Count];
			((System.Collections.ICollection)Application.OpenForms).CopyTo(forms, 0);
			return forms.ToList();
		}

		// Runs Main, handing each form that opens to the test once; message boxes are noted and
		// answered with OK. Returns how long Main ran.
		TimeSpan Run(Action<Form> opened)
		{
			List<Form> before = OpenForms(), seen = OpenForms();
			Exception failure = null;
			Timer timer = new Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in OpenForms())
				{
					// The wait window that the dialog shows while the drive checks the password
					if (!form.Visible || seen.Contains(form) || form is ErasingPopupForm)
						continue;
					seen.Add(form);
					try
					{
						if (form.GetType().Name == "MessageBoxForm")
						{
							messages.Add(form.Text + ": " + Field(form, "msgbox_text"));
							form.BeginInvoke((MethodInvoker)delegate { form.DialogResult = DialogResult.OK; });
						}
						else
							opened(form);
					}
					catch (Exception e)
					{
						failure = failure ?? e;
						form.Close();
					}
				}
			};
			// Under Mono a loop with no main form ends on a quit posted to a hidden window of the
			// thread that opened the display: the program's own thread when it runs alone, but here
			// Main runs on a thread of the test runner, so that window is lent this thread's queue
			// (which a control's handle creates, so that the timers started here fire).
			Control own = new Control();
			Type hwnd = typeof(Form).Assembly.GetType("System.Windows.Forms.Hwnd");
			FieldInfo queue = hwnd.GetField("queue", BindingFlags.NonPublic | BindingFlags.Instance);
			object display = hwnd.GetMethod("ObjectFromHandle").Invoke(null, new object[] {
				typeof(Form).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("FosterParent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null) });
			object displayQueue = queue.GetValue(display);
			queue.SetValue(display, queue.GetValue(hwnd.GetMethod("ObjectFromHandle").Invoke(null, new object[] { own.Handle })));
			timer.Start();
			Stopwatch watch = Stopwatch.StartNew();
			try
			{
				Assembly.Load("TdmPbUpdate").GetType("TdmPrebootUpdate.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			}
			finally
			{
				watch.Stop();
				timer.Dispose();
				queue.SetValue(display, displayQueue);
				own.Dispose();
			}
			foreach (Form form in OpenForms().Except(before))
				form.Close();
			if (failure != null)
				throw failure;
			return watch.Elapsed;
		}

		static object Field(object target, string name)
		{
			return target.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);
		}

		// The tray icon whose balloon this is.
		static NotifyIcon Icon(Form balloon)
		{
			Assert.Equal("BalloonWindow", balloon.GetType().Name);
			return (NotifyIcon)Field(Control.FromHandle((IntPtr)Field(balloon, "owner")), "owner");
		}

		// A click on the icon, as the system tray reports it to the icon's window.
		static void Click(NotifyIcon icon, int button)
		{
			Form window = (Form)Field(icon, "window");
			typeof(NotifyIcon).Assembly.GetType("System.Windows.Forms.NotifyIcon+NotifyIconWindow")
				.GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(window, new object[] { Message.Create(window.Handle, 0x400, IntPtr.Zero, (IntPtr)button) });
		}

		static void Login(Form dialog, string user, string password)
		{
			Assert.IsType<PrebootUpdateDriveAuthentication>(dialog);
			dialog.Controls.Find("userTextBox", true)[0].Text = user;
			dialog.Controls.Find("passwordTxt", true)[0].Text = password;
			Button ok = (Button)dialog.Controls.Find("okButton", true)[0];
			dialog.BeginInvoke((MethodInvoker)ok.PerformClick);
		}

		[Fact]
		public void StartEndsQuietlyWithNothingPendingOrNoDrive()
		{
			List<Form> opened = new List<Form>();
			State(drive => { });
			Run(opened.Add);
			// A new machine, where the drive service has cached no drive
			Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\NordaRel\Trusted Drive Manager\Cache\PhysicalDrive");
			State(drive => drive.Parent.Elements("Drive").Remove());
			Run(opened.Add);
			Assert.Empty(opened);
			Assert.Empty(messages);
		}

		[Fact]
		public void PendingUpdateShowsTheTrayIconWithItsBalloonUntilExit()
		{
			State(drive => drive.SetAttributeValue("PrebootPending", "1"));
			NotifyIcon icon = null;
			TimeSpan ran = Run(form =>
			{
				icon = Icon(form);
				Assert.Equal(Text("strBalloonCaption"), Field(form, "title"));
				Assert.Equal(Text("strBalloonMessage"), Field(form, "text"));
				Assert.True(icon.Visible);
				Assert.NotNull(icon.Icon);
				form.BeginInvoke((MethodInvoker)delegate
				{
					Click(icon, rightButtonUp);
					Assert.True(icon.ContextMenuStrip.Visible);
					Assert.Equal(new[] { Text("strExit") }, icon.ContextMenuStrip.Items.Cast<ToolStripItem>().Select(i => i.Text));
					icon.ContextMenuStrip.Items[0].PerformClick();
				});
			});
			Assert.NotNull(icon);
			Assert.False(icon.Visible);
			Assert.True(ran < TimeSpan.FromSeconds(9), "ended by the timer, not by Exit");
			Assert.True(Pending());
		}

		[Fact]
		public void LeftClickUpdatesThePrebootWithTheAdministratorAndClearsTheReminder()
		{
			State(drive => drive.SetAttributeValue("PrebootPending", "1"));
			// The reminder as the drive manager sets it on an installed machine
			Registry.ClassesRoot.CreateSubKey(server).SetValue("", Path.Combine(bin, "TdmUserInterface.dll"));
			Registry.LocalMachine.CreateSubKey(run).Close();
			TDrive.SetPrebootUpdateReminder(true);
			Assert.Equal(Path.Combine(bin, "TdmPbUpdate.exe"), Registry.LocalMachine.OpenSubKey(run).GetValue("PrebootUpdateReminder"));
			Run(form =>
			{
				if (form.GetType().Name == "BalloonWindow")
				{
					NotifyIcon icon = Icon(form);
					form.BeginInvoke((MethodInvoker)delegate { Click(icon, leftButtonUp); });
				}
				else
					Login(form, "root", "Admin#2024");
			});
			Assert.Equal(new[] { Text("strApplication") + ": " + Text("strPrebootUpdateSuccessful") }, messages);
			Assert.False(Pending());
			Assert.Null(Registry.LocalMachine.OpenSubKey(run).GetValue("PrebootUpdateReminder"));
		}

		[Fact]
		public void WrongPasswordShowsTheErrorAndLeavesTheUpdatePending()
		{
			State(drive => drive.SetAttributeValue("PrebootPending", "1"));
			Run(form =>
			{
				if (form.GetType().Name == "BalloonWindow")
				{
					NotifyIcon icon = Icon(form);
					form.BeginInvoke((MethodInvoker)delegate { Click(icon, leftButtonUp); });
					return;
				}
				Login(form, "root", "Wrong#2024");
				// Once the error is answered the dialog is still open: cancel it.
				Timer cancel = new Timer();
				cancel.Interval = 100;
				cancel.Tick += delegate
				{
					if (messages.Count > 0 && form.Enabled)
					{
						cancel.Dispose();
						form.Close();
					}
				};
				cancel.Start();
			});
			Assert.Equal(new[] { Text("strApplication") + ": " + Text("strErrorInvalidPwd") }, messages);
			Assert.True(Pending());
		}

		[Fact]
		public void RemotelyManagedDriveIgnoresTheClickAndTheTimerEndsIt()
		{
			State(drive =>
			{
				drive.SetAttributeValue("PrebootPending", "1");
				drive.SetAttributeValue("RemotelyManaged", "true");
			});
			List<Form> opened = new List<Form>();
			NotifyIcon icon = null;
			bool visibleAfterClick = false;
			TimeSpan ran = Run(form =>
			{
				opened.Add(form);
				icon = Icon(form);
				form.BeginInvoke((MethodInvoker)delegate
				{
					Click(icon, leftButtonUp);
					visibleAfterClick = icon.Visible;
				});
			});
			Assert.Single(opened);
			Assert.True(visibleAfterClick);
			Assert.False(icon.Visible);
			Assert.True(ran >= TimeSpan.FromSeconds(9.5), "ended after " + ran);
			Assert.True(Pending());
		}
	}
}
