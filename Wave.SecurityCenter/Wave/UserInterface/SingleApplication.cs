using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Wave.UserInterface
{
	/// <summary>
	/// Keeps one running instance of the program per user. The first instance listens on a
	/// loopback port that it writes to a file in the user's temporary folder; a second start
	/// finds it there and sends it the title of the window to bring forward.
	/// </summary>
	public class SingleApplication
	{
		private static readonly string PortFile = Path.Combine(Path.GetTempPath(),
			typeof(SingleApplication).Assembly.GetName().Name + "." + Environment.UserName + ".port");

		[DllImport("Wavx_ESC_Logging.dll", EntryPoint = "_Print")]
		public static extern void _Print(char[] function, char[] formatstring);

		private static TcpListener s_listener;
		private static Form s_form;

		/// <summary>
		/// Returns true when no other instance runs for this user, and then becomes that instance.
		/// </summary>
		public static bool Run()
		{
			if (File.Exists(PortFile))
			{
				try
				{
					TcpClient probe = new TcpClient();
					probe.Connect(IPAddress.Loopback, int.Parse(File.ReadAllText(PortFile)));
					probe.Close();
					return false;
				}
				catch (Exception)
				{
					// A file left by an instance that has ended
				}
			}
			s_listener = new TcpListener(IPAddress.Loopback, 0);
			s_listener.Start();
			File.WriteAllText(PortFile, ((IPEndPoint)s_listener.LocalEndpoint).Port.ToString());
			return true;
		}

		/// <summary>
		/// Runs the main window, bringing it forward when a second start asks for its title.
		/// </summary>
		public static void Run(Form form)
		{
			s_form = form;
			s_listener.BeginAcceptTcpClient(new AsyncCallback(Accept), null);
			Application.Run(form);
		}

		/// <summary>
		/// Asks the running instance to bring its window with this title forward.
		/// </summary>
		public static void Run(string title)
		{
			TcpClient client = new TcpClient();
			client.Connect(IPAddress.Loopback, int.Parse(File.ReadAllText(PortFile)));
			StreamWriter writer = new StreamWriter(client.GetStream());
			writer.WriteLine(title);
			writer.Close();
			client.Close();
		}

		public static void Exit()
		{
			s_listener.Stop();
			File.Delete(PortFile);
		}

		private static void Accept(IAsyncResult result)
		{
			try
			{
				TcpClient client = s_listener.EndAcceptTcpClient(result);
				string title = new StreamReader(client.GetStream()).ReadLine();
				client.Close();
				if (title == s_form.Text)
				{
					s_form.Invoke(new MethodInvoker(BringForward));
				}
				s_listener.BeginAcceptTcpClient(new AsyncCallback(Accept), null);
			}
			catch (Exception)
			{
				// The listener was stopped by Exit, or the window is gone
			}
		}

		private static void BringForward()
		{
			_Print("BringForward".ToCharArray(), s_form.Text.ToCharArray());
			if (s_form.WindowState == FormWindowState.Minimized)
			{
				s_form.WindowState = FormWindowState.Normal;
			}
			s_form.Activate();
			s_form.BringToFront();
		}
	}
}
