/*
 * Holds the keyboard layout at US English while input is typed and puts the user's layout back
 * afterwards, using the Win32 layout calls. RequireEnglish saves the current layout in prevLayout
 * and sets LocaleLock. It loads US English unless the current layout is US English or one of the
 * listed layouts. While the lock is set, InputLanguageChanged undoes switches away from a listed
 * layout and forces English in the other cases; AllowLocale clears the lock and reloads
 * prevLayout. All state is static, so one lock and one saved layout are shared by every caller in
 * the process.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace TdmUserInterface
{
	public class NonLocalizedTextBoxHelper
	{
		const uint KLF_ACTIVATE = 0x00000001;
		const string LANG_EN_US = "00000409";
		const string LANG_FRENCH = "0000040C";
		const string LANG_GERMAN = "00000407";
		const string LANG_SPANISH = "0000040A";
		const string LANG_BRITISH = "00000809";
		const string LANG_IRISH = "00001809";
		const string LANG_ITALIAN = "00000410";
		const string LANG_DANISH = "00000406";
		const string LANG_DUTCH = "00000413";
		const string LANG_FINISH = "0000040B";
		const string LANG_NORWEGIAN = "00000414";
		const string LANG_PORTUGUESE_BR = "00000416";
		const string LANG_PORTUGUESE_PT = "00000816";
		const string LANG_SWEDISH = "0000041D";
		const string LANG_TURKISH_Q = "0000041F";
		const string LANG_CZECH = "00000405";
		const string LANG_HUNGARIAN = "0000040E";
		const string LANG_POLISH = "00010415";
		const string LANG_ROMANIAN = "00000418";

		/// <summary>
		/// A layout name is eight hex digits plus the terminating null, hence nine characters.
		/// </summary>
		const int KL_NAMELENGTH = 9;
		/// <summary>
		/// Starts as US English, so LoadPreviousLayout has a valid target even before
		/// RequireEnglish has run.
		/// </summary>
		static string prevLayout = LANG_EN_US;
		/// <summary>
		/// True between RequireEnglish and AllowLocale; InputLanguageChanged does nothing at other
		/// times.
		/// </summary>
		static bool LocaleLock = false;

		[DllImport("user32.dll")]
		static extern IntPtr LoadKeyboardLayout(string pwszKLID, uint Flags);

		[DllImport("user32.dll")]
		static extern long GetKeyboardLayoutName(StringBuilder pwszKLID);

		static void SetCurrentLayout()
		{
			prevLayout = GetCurrentLayoutName();
		}

		static string GetCurrentLayoutName()
		{
			// The name is compared with the LANG_ constants by exact string equality, so a
			// difference in letter case counts as a different layout.
			StringBuilder ret = new StringBuilder(KL_NAMELENGTH);
			GetKeyboardLayoutName(ret);
			return ret.ToString();
		}

		public static bool LoadEnglishLayout()
		{
			// KLF_ACTIVATE makes the loaded layout the active one; a zero handle means loading
			// failed and false is returned.
			if (LoadKeyboardLayout(LANG_EN_US, KLF_ACTIVATE) != IntPtr.Zero)
				return true;

			return false;
		}

		public static bool LoadPreviousLayout()
		{
			if (LoadKeyboardLayout(prevLayout , KLF_ACTIVATE) != IntPtr.Zero)
				return true;

			return false;
		}

		public static bool IsLayoutEnglish()
		{
			return (GetCurrentLayoutName() == LANG_EN_US);
		}

		public static bool IsLayoutFrench()
		{
			return (GetCurrentLayoutName() == LANG_FRENCH);
		}

		public static bool IsLayoutGerman()
		{
			return (GetCurrentLayoutName() == LANG_GERMAN);
		}

		public static bool IsLayoutSpanish()
		{
			return (GetCurrentLayoutName() == LANG_SPANISH);
		}

		public static bool IsLayoutIrish()
		{
			return (GetCurrentLayoutName() == LANG_IRISH);
		}

		public static bool IsLayoutBritish()
		{
			return (GetCurrentLayoutName() == LANG_BRITISH);
		}

		public static bool IsLayoutItalian()
		{
			return (GetCurrentLayoutName() == LANG_ITALIAN);
		}

		public static bool IsLayoutDanish()
		{
			return (GetCurrentLayoutName() == LANG_DANISH);
		}

		public static bool IsLayoutDutch()
		{
			return (GetCurrentLayoutName() == LANG_DUTCH);
		}

		public static bool IsLayoutFinish()
		{
			return (GetCurrentLayoutName() == LANG_FINISH);
		}

		public static bool IsLayoutNorwegian()
		{
			return (GetCurrentLayoutName() == LANG_NORWEGIAN);
		}

		public static bool IsLayoutPortugueseBR()
		{
			return (GetCurrentLayoutName() == LANG_PORTUGUESE_BR);
		}

		public static bool IsLayoutPortuguesePT()
		{
			return (GetCurrentLayoutName() == LANG_PORTUGUESE_PT);
		}

		public static bool IsLayoutSwedish()
		{
			return (GetCurrentLayoutName() == LANG_SWEDISH);
		}

		public static bool IsLayoutTurkishQ()
		{
			return (GetCurrentLayoutName() == LANG_TURKISH_Q);
		}

		public static bool IsLayoutCzech()
		{
			return (GetCurrentLayoutName() == LANG_CZECH);
		}

		public static bool IsLayoutHungarian()
		{
			return (GetCurrentLayoutName() == LANG_HUNGARIAN);
		}

		public static bool IsLayoutPolish()
		{
			return (GetCurrentLayoutName() == LANG_POLISH);
		}

		public static bool IsLayoutRomanian()
		{
			return (GetCurrentLayoutName() == LANG_ROMANIAN);
		}

		
		public static void RequireEnglish()
		{
			LocaleLock = true;
			// The layout is saved before any switch, so AllowLocale can restore it even when
			// English is forced below.
			SetCurrentLayout();
			// The nested tests reach LoadEnglishLayout only when the current layout is none of the
			// named ones; a listed layout such as German is kept unchanged.
			if (!IsLayoutEnglish())
				if (!IsLayoutGerman())
					if (!IsLayoutFrench())
						if (!IsLayoutItalian())
							if (!IsLayoutIrish())
								if (!IsLayoutBritish())
									if (!IsLayoutDanish())
										if (!IsLayoutDutch())
											if (!IsLayoutFinish())
												if (!IsLayoutNorwegian())
													if (!IsLayoutSpanish())
														if (!IsLayoutPortuguesePT())
															if (!IsLayoutPortugueseBR())
																if (!IsLayoutSwedish())
																	if (!IsLayoutTurkishQ())
																		if (!IsLayoutCzech())
																			if (!IsLayoutRomanian())
																				if (!IsLayoutHungarian())
																					if (!IsLayoutPolish())
																						LoadEnglishLayout();
		}

		public static void AllowLocale()
		{
			LocaleLock = false;
			LoadPreviousLayout();
		}

		public static void InputLanguageChanged()
		{
			if (LocaleLock)
			{

				// Example: prevLayout is LANG_GERMAN and the user switches to French; the German
				// test fails, so German is reloaded and the method returns before the English
				// check.
				if ((LANG_GERMAN == prevLayout && !IsLayoutGerman())    ||
					(LANG_FRENCH == prevLayout && !IsLayoutFrench())    ||
					(LANG_SPANISH == prevLayout && !IsLayoutSpanish())  ||
					(LANG_BRITISH == prevLayout && !IsLayoutBritish())  ||
					(LANG_IRISH == prevLayout && !IsLayoutIrish())      ||
					(LANG_ITALIAN == prevLayout && !IsLayoutItalian())  ||
					(LANG_DANISH == prevLayout && !IsLayoutDanish())    ||
					(LANG_DUTCH == prevLayout && !IsLayoutDutch())      ||
					(LANG_FINISH == prevLayout && !IsLayoutFinish()) ||
					(LANG_NORWEGIAN == prevLayout && !IsLayoutNorwegian()) ||
					(LANG_PORTUGUESE_BR == prevLayout && !IsLayoutPortugueseBR()) ||
					(LANG_PORTUGUESE_PT == prevLayout && !IsLayoutPortuguesePT()) ||
					(LANG_SWEDISH == prevLayout && !IsLayoutSwedish()) ||
					(LANG_TURKISH_Q == prevLayout && !IsLayoutTurkishQ()) ||
					(LANG_CZECH == prevLayout && !IsLayoutCzech()) ||
					(LANG_HUNGARIAN == prevLayout && !IsLayoutHungarian()) ||
					(LANG_POLISH == prevLayout && !IsLayoutPolish()) ||
					(LANG_ROMANIAN == prevLayout && !IsLayoutRomanian()))
				{//changed from one language to another, we don't want this so going back
					LoadKeyboardLayout(prevLayout , KLF_ACTIVATE);
					return;
				}

				//check if new layout isn't English or layout changed 
				if (!IsLayoutEnglish() && prevLayout != LANG_GERMAN && prevLayout != LANG_FRENCH && 
				    prevLayout != LANG_SPANISH && prevLayout != LANG_ITALIAN && prevLayout != LANG_BRITISH && prevLayout != LANG_IRISH &&
					prevLayout != LANG_DANISH && prevLayout != LANG_DUTCH && prevLayout != LANG_FINISH && 
					prevLayout != LANG_NORWEGIAN && prevLayout != LANG_PORTUGUESE_BR && prevLayout != LANG_PORTUGUESE_PT && 
					prevLayout != LANG_SWEDISH && prevLayout != LANG_TURKISH_Q && prevLayout != LANG_CZECH && 
					prevLayout != LANG_HUNGARIAN && prevLayout != LANG_POLISH && prevLayout != LANG_ROMANIAN)
					LoadEnglishLayout();
			}
		}
	}
}
