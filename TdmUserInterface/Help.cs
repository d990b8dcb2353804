/*
 * Resolves a compiled HTML Help (.chm) file for the current culture and opens it for a Windows
 * Forms control. ShowHelp gets a base file name from the HELPFILE entry of a fixed TdmConfig.ini
 * under the common application data folder, through HelpFileName. It then has
 * LocalizedHelpFileName swap in a culture-specific variant found under Program Files. It opens the
 * result with System.Windows.Forms.Help, or shows an error message when no file can be found.
 * FileExists wraps File.Exists so that a bad candidate path counts as a missing file instead of
 * throwing during the probing.
 */
using System;
using System.Windows.Forms;
using System.ServiceProcess;
using System.Runtime.InteropServices;
using System.Globalization;
using System.IO;
using System.Reflection;
using TdmProxy;
using Tdm.Utils;
using System.Management;


namespace TdmUserInterface
{
    class Help
    {
        /// <summary>
        /// Both switch branches make the same call, so every topic value opens the help file at its
        /// default page.
        /// </summary>
        public void ShowHelp(Control parent, helpEnum topic)
        {
            string HelpFileName = this.HelpFileName();
            string AbsolutePath = "";
            // An empty name means the INI is absent or has no HELPFILE entry. AbsolutePath then
            // stays empty and control falls through to the error message.
            if (0 < HelpFileName.Length)
            {
                // The localized name is relative and is joined to the Program Files folder, the
                // same folder that LocalizedHelpFileName probes. For example, base name Help.chm
                // under culture en-US becomes Program Files\Help_en-us.chm when that file exists.
                AbsolutePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + '\\' + this.LocalizedHelpFileName(HelpFileName);
            }
            // Existence is checked again here because LocalizedHelpFileName returns the base name
            // without confirming it exists, and passes a non-.chm name through untouched.
            if (0 < AbsolutePath.Length && File.Exists(AbsolutePath))
            {
                switch (topic)
                {
                    case helpEnum.showHelpFile:
                        System.Windows.Forms.Help.ShowHelp(parent, AbsolutePath);
                        break;
                    default:
                        System.Windows.Forms.Help.ShowHelp(parent, AbsolutePath);
                        break;
                }
                return;
            }
            // Reached when no help name is configured or the resolved file does not exist.
            CustomErrorMessage.ShowErr(Resource.strErrorNoHelpFile, Resource.strApplication);
        }

        string ProgramFilesDirectory()
        {
            string assemblyPath = Assembly.GetExecutingAssembly().Location;
            string assemblyDirectory = assemblyPath.Substring(0, assemblyPath.LastIndexOf('\\'));
            return assemblyDirectory.Substring(0, assemblyDirectory.LastIndexOf('\\'));
        }
        /// <summary>
        /// Scans the INI line by line for the first KEY=value pair whose trimmed, upper-cased key
        /// equals HELPFILE. Section headers are not considered, so the key matches in any section.
        /// </summary>
        string HelpFileName()
        {
            string ret = "";

            string iniFileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                + "\\NordaRel\\Trusted Drive\\TdmConfig.ini";
            string helpFileKey = "HelpFile".ToUpper();

            if (FileExists(iniFileName))
            {
                string[] iniFileContent = File.ReadAllLines(iniFileName);
                char[] seperatorKeyValue = { '=' };

                for (int i = 0; i < iniFileContent.Length; i++)
                {
                    // A line with no '=' or with several '=' does not split into exactly two parts
                    // and is skipped, so a value containing '=' is never returned.
                    string[] duo = iniFileContent[i].Split(seperatorKeyValue);
                    if (2 == duo.Length)
                    {
                        duo[0] = duo[0].Trim().ToUpper();
                        char[] seperatorUnwantedChar = { '"', '/', '\\' };
                        // Strips surrounding quotes and slashes so that HelpFile = "\Tdm.chm"
                        // yields Tdm.chm, which ShowHelp can append after its own backslash.
                        duo[1] = duo[1].Trim().TrimStart(seperatorUnwantedChar).TrimEnd(seperatorUnwantedChar);
                        if ( duo[0] == helpFileKey )
                        {
                            // The first match wins; later duplicates of the key are ignored.
                            ret = duo[1];
                            break;
                        }
                    }
                }
            }
            // Stays empty when the INI is missing or no line matches.
            return ret;
        }

        /// <summary>
        /// Probes Program Files in order: the full culture name, then a language-only or region
        /// variant for the languages listed below, and finally the base name if the chosen variant
        /// is absent. A name not ending in .chm is returned unchanged. Any exception, such as
        /// Substring on an empty culture name, leaves ret holding whatever it had at that point.
        /// </summary>
        string LocalizedHelpFileName(string helpFileName)
        {
            string ret = helpFileName;
            string helpFileExtention = ".chm";
            string programfile = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + '\\';

            try
            {
                // ret already has the right value
                if (helpFileName.ToUpper().EndsWith(helpFileExtention.ToUpper()))
                {
                    string cultureName = CultureInfo.CurrentCulture.Name.ToLower(); //e.g. returns "en-us"
                    string localeLangShortname = cultureName.Substring(0, 2);
                    // Cuts the extension by length rather than by text, because the match above
                    // ignores case; Help.CHM yields Help.
                    string helpFileWithoutExtension = helpFileName.Substring(0, helpFileName.Length - helpFileExtention.Length);
                    // For culture de-DE this gives Help_de-de.chm, the first candidate probed.
                    string helpFileLocalized = helpFileWithoutExtension + "_" + cultureName + helpFileExtention;
              
                    if (FileExists(programfile + helpFileLocalized))
                    {
                        ret = helpFileLocalized;                      
                    }                      
                    else if ('a' == localeLangShortname[0] && 'r' == localeLangShortname[1]
                         || 'c' == localeLangShortname[0] && 's' == localeLangShortname[1]
                         || 'd' == localeLangShortname[0] && 'a' == localeLangShortname[1]
                         || 'd' == localeLangShortname[0] && 'e' == localeLangShortname[1]
                         || 'e' == localeLangShortname[0] && 'l' == localeLangShortname[1]
                         || 'e' == localeLangShortname[0] && 's' == localeLangShortname[1]
                         || 'f' == localeLangShortname[0] && 'i' == localeLangShortname[1]
                         || 'f' == localeLangShortname[0] && 'r' == localeLangShortname[1]
                         || 'h' == localeLangShortname[0] && 'e' == localeLangShortname[1]
                         || 'h' == localeLangShortname[0] && 'u' == localeLangShortname[1]
                         || 'i' == localeLangShortname[0] && 't' == localeLangShortname[1]
                         || 'j' == localeLangShortname[0] && 'a' == localeLangShortname[1]
                         || 'k' == localeLangShortname[0] && 'o' == localeLangShortname[1]
                         || 'n' == localeLangShortname[0] && 'l' == localeLangShortname[1]
                         || 'n' == localeLangShortname[0] && 'o' == localeLangShortname[1]
                         || 'p' == localeLangShortname[0] && 'l' == localeLangShortname[1]
                         || 'r' == localeLangShortname[0] && 'o' == localeLangShortname[1]
                         || 'r' == localeLangShortname[0] && 'u' == localeLangShortname[1]
                         || 's' == localeLangShortname[0] && 'v' == localeLangShortname[1]
                         || 't' == localeLangShortname[0] && 'r' == localeLangShortname[1]
                        )
                    {
                        // Listed languages use a two-letter suffix, so fr-CA falls back to
                        // Help_fr.chm; whether that file exists is checked after the branches.
                        ret = helpFileWithoutExtension + "_" + localeLangShortname + helpFileExtention;
                    }
                    else if ('p' == localeLangShortname[0] && 't' == localeLangShortname[1])
                    {
                        // The region is read from characters 3-4 of a name such as pt-br. Other
                        // regions leave ret as the input name.
                        string country = cultureName.Substring(3, 2);
                        if ('b' == country[0] && 'r' == country[1])//Brazil
                        {
                            ret = helpFileWithoutExtension + "_" + localeLangShortname + "-BR" + helpFileExtention;
                            if (!FileExists(programfile + ret))
                            {
                                ret = helpFileWithoutExtension + "_" + localeLangShortname + "-BR" + helpFileExtention;
                            }
                        }
                        else if ('p' == country[0] && 't' == country[1])//Portugal
                        {
                            ret = helpFileWithoutExtension + "_" + localeLangShortname + "-PT" + helpFileExtention;
                            if (!FileExists(programfile + ret))
                            {
                                ret = helpFileWithoutExtension + "_" + localeLangShortname + "-PT" + helpFileExtention;
                            }
                        }
                    }
                    else if ('z' == localeLangShortname[0] && 'h' == localeLangShortname[1])
                    {
                        // zh cultures are mapped by region: cn tries the -CHS suffix and then -CN.
                        string country = cultureName.Substring(3, 2);
                        if ('c' == country[0] && 'n' == country[1])//PRC
                        {
                            ret = helpFileWithoutExtension + "_" + localeLangShortname + "-CHS" + helpFileExtention;
                            if (!FileExists(programfile + ret))
                            {
                                ret = helpFileWithoutExtension + "_" + localeLangShortname + "-CN" + helpFileExtention;
                            }
                        }
                        else if ('h' == country[0] && 'k' == country[1]//Hong Kong
                        || 'm' == country[0] && 'o' == country[1]//Macao
                        || 's' == country[0] && 'g' == country[1]//Singapore
                        || 't' == country[0] && 'w' == country[1]//Taiwan
                               )
                        {
                            // The listed Chinese regions try -CHT, then -HK, -MO, -SG and -TW,
                            // stopping at the first file that exists. The last one is kept even if
                            // absent, and the final check below decides.
                            ret = helpFileWithoutExtension + "_" + localeLangShortname + "-CHT" + helpFileExtention;
                            if (!FileExists(programfile + ret))
                            {
                                ret = helpFileWithoutExtension + "_" + localeLangShortname + "-HK" + helpFileExtention;
                                if (!FileExists(programfile + ret))
                                {
                                    ret = helpFileWithoutExtension + "_" + localeLangShortname + "-MO" + helpFileExtention;
                                    if (!FileExists(programfile + ret))
                                    {
                                        ret = helpFileWithoutExtension + "_" + localeLangShortname + "-SG" + helpFileExtention;
                                        if (!FileExists(programfile + ret))
                                        {
                                            ret = helpFileWithoutExtension + "_" + localeLangShortname + "-TW" + helpFileExtention;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Unlisted languages use the base name directly.
                        ret = helpFileWithoutExtension + helpFileExtention;
                    }

                    // A chosen variant that is not present falls back to the base name, so a
                    // missing translation still opens the default file. The base file itself is
                    // not checked here.
                    if (!FileExists(programfile + ret))
                    {
                        ret = helpFileWithoutExtension + helpFileExtention;
                    }

                }
            }
            catch (Exception) { }

            return ret;
        }

        /// <summary>
        /// Returns false instead of throwing when File.Exists raises, so callers can probe
        /// candidate paths without their own exception handling.
        /// </summary>
        bool FileExists(string pathAndName)
        {
            bool ret = false;

            try
            {
                ret = File.Exists(pathAndName);
            }
            catch (Exception) { }

            return ret;
        }
    }
}
