using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Wave.SecurityCenter
{
	/// <summary>
	/// The borderless window shown while the security center starts, with the branded splash
	/// image (MySplash.bmp in BrandedResourcePath) when there is one. Closed once the plugins are
	/// being extracted.
	/// </summary>
	public class SplashScreen
	{
		public static string BrandedResourcePath;
		public static Form SplashForm;
		public static Form FormOwner;

		public static void ShowSplashScreen()
		{
			SplashForm = new Form();
			SplashForm.FormBorderStyle = FormBorderStyle.None;
			SplashForm.StartPosition = FormStartPosition.CenterScreen;
			SplashForm.ShowInTaskbar = false;
			string image = Path.Combine(BrandedResourcePath, "MySplash.bmp");
			if (File.Exists(image))
			{
				SplashForm.BackgroundImage = Image.FromFile(image);
				SplashForm.ClientSize = SplashForm.BackgroundImage.Size;
			}
			SplashForm.Show();
		}

		/// <summary>
		/// Closes the splash window; may be called from any thread.
		/// </summary>
		public static void CloseForm()
		{
			if (SplashForm != null && SplashForm.IsHandleCreated)
			{
				SplashForm.Invoke(new MethodInvoker(SplashForm.Close));
			}
		}
	}
}
