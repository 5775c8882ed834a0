/*
 * Runs the settings tool as a single instance: a machine-wide named mutex turns away a second
 * launch, which instead brings the running copy's window forward. Main records the program folder
 * in shared settings, fills the culture tables and reads the stored language, then passes the
 * command line to ProcessCommandLine. That call may silently switch sending on or off, store a
 * language and set the client id and name, and it decides whether a dialog follows. If one does,
 * the client's current choice is read, the UI culture is set and UdcSettingsUI is shown modally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;

using Microsoft.Win32;

namespace NationalInstruments.CEIP.SettingsUI
{
    static class Program
    {
        private static Dictionary<string, string> _countryLangMap = new Dictionary<string, string>(); // two letter iso code to name
        /// <summary>
        /// Keys are the numeric ids accepted after -locale; GetCultureInfo also uses its values as
        /// the set of culture names a stored language must match.
        /// </summary>
        private static Dictionary<long, string> _langMapInt = new Dictionary<long, string>(); // language id to name
        /// <summary>
        /// Main prefixes this with Global\ so copies running in other sessions see the same mutex.
        /// </summary>
        private static string gMutexGUID = "aad71046-9a23-4363-a56a-5dcd958a87f8";
        /// <summary>
        /// Main overwrites this with the stored value before any use.
        /// </summary>
        private static string _langString = "en-US"; // defaults to english
        private static string _langRegKey = "Language"; // if exists, used to determine CI language

        private static string _clientDisplayName = "";
        private static string _clientId = "";

        private const string COMMAND_LINE_OPT_PREFIX = "-";

        // options
        private const string ENABLE_CEIP_STR = "-NICEIPNOSEND";
        private const string SPEC_FILE_MODE_STR = "-mode";
        private const string INSTALL_MODE_STR = "-metalaunched";
        private const string DEBUG_ENABLE_STR = "-ceipDebugMode";
        private const string CULTURE_STR = "-locale";
        private const string CLIENT_ID = "-clientId";
        private const string CLIENT_NAME = "-clientName";

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();

            using (var mutex = new Mutex(false, "Global\\" + gMutexGUID))
            {
                // A zero timeout tests without blocking; false means another process holds the
                // mutex, so this launch only focuses that copy and quits before touching any
                // setting.
                if (!mutex.WaitOne(0, false))
                {
                    UDCSetting.BringOtherInstanceToForeground();
                    return;
                }

                UDCSetting.CreateRegEntries();

                _countryLangMap.Add("zh", "zh-CHS");
                _countryLangMap.Add("de", "de-DE");
                _countryLangMap.Add("en", "en-US");
                _countryLangMap.Add("fr", "fr-FR");
                _countryLangMap.Add("ja", "ja-JP");
                _countryLangMap.Add("ko", "ko-KR");

                _langMapInt.Add(2052, "zh-CHS");
                _langMapInt.Add(7, "de-DE");
                _langMapInt.Add(9, "en-US");
                _langMapInt.Add(12, "fr-FR");
                _langMapInt.Add(17, "ja-JP");
                _langMapInt.Add(18, "ko-KR");

                // An empty result matches no culture name, so GetCultureInfo falls back to the
                // system culture.
                _langString = UDCSetting.ReadUDCRegEntry(_langRegKey);

                var uiStyle = UIStyle.MainUI;

                // The first element is the executable path; with nothing after it,
                // ProcessCommandLine finds no option and returns MainUI.
                var args = new ArrayList(Environment.GetCommandLineArgs());

                if (args.Count > 0)
                {
                    uiStyle = ProcessCommandLine(args);
                }

                // InstallerUI and MainUI open the same dialog; only NoUI ends the run here.
                if (uiStyle == UIStyle.NoUI)
                {
                    return;
                }

                var udcState = UDCState.None;

                if (UDCSetting.CheckIfAlreadySet(_clientId))
                {
                    udcState = UDCSetting.IsUDCEnabled(_clientId) ? UDCState.Enabled : UDCState.Disabled;
                }

                CultureInfo ci = GetCultureInfo(_langString);
                Thread.CurrentThread.CurrentUICulture = ci;

                var udcUi = new UdcSettingsUI(udcState, UDCSetting.IsUsingVLASetting(), ci, _clientDisplayName);
                var uiResult = udcUi.ShowDialog();

                if (uiResult == DialogResult.OK)
                {
                    // Cancel, or OK without a change, writes nothing; e.g. stored Enabled, user
                    // picks Disabled and presses OK, so false is written.
                    if (udcState != udcUi.UdcState)
                    {
                        UDCSetting.SetUDCEnabled(_clientId, (udcUi.UdcState == UDCState.Enabled));
                    }
                }
            } // end mutex
        }

        /// <summary>
        /// Ids outside the table, e.g. 1033, give null, so the caller keeps the stored language.
        /// </summary>
        private static String GetLangString(int key)
        {
            if (_langMapInt.ContainsKey(key))
            {
                return _langMapInt[key];
            }

            return null;
        }

        /// <summary>
        /// A stored name that is one of the mapped cultures wins; otherwise the system culture's
        /// language picks the mapped culture, e.g. fr-CA becomes fr-FR, and anything else, e.g.
        /// es-ES, is used unchanged.
        /// </summary>
        private static CultureInfo GetCultureInfo(String langString)
        {
            CultureInfo ci = CultureInfo.CurrentCulture;
            if (_langMapInt.ContainsValue(langString)) // e.g. langString == en-US
            {
                ci = new CultureInfo(langString);
            }
            else if (_countryLangMap.ContainsKey(ci.TwoLetterISOLanguageName))
            {
                ci = new CultureInfo(_countryLangMap[ci.TwoLetterISOLanguageName]);
            }

            return ci;
        }

        /// <summary>
        /// Starts from NoUI, so only a plain launch and a non-silent installer launch for a client
        /// with no stored choice open a dialog.
        /// </summary>
        internal static UIStyle ProcessCommandLine(ArrayList args)
        {
            var uiStyle = UIStyle.NoUI;
            try
            {
                if (args.Contains(DEBUG_ENABLE_STR))
                {
                    UDCSetting.EnableDebug = true;
                }

                _clientId = GetArgValue(args, CLIENT_ID);
                _clientDisplayName = GetArgValue(args, CLIENT_NAME);

                int optionIndex = args.IndexOf(ENABLE_CEIP_STR);
                if (optionIndex != -1 && optionIndex < args.Count - 1)
                {
                    // A value starting with '0' enables and anything else disables, e.g.
                    // "-NICEIPNOSEND 1" writes false; uiStyle stays NoUI, so this launch ends
                    // silently.
                    bool onOffState = (args[optionIndex + 1] as string)[0] == '0';
                    UDCSetting.SetUDCEnabled(_clientId, onOffState);
                }
                else if (args.Contains(INSTALL_MODE_STR))
                {
                    optionIndex = args.IndexOf(SPEC_FILE_MODE_STR);
                    bool silentMode = (optionIndex != -1 && optionIndex < args.Count - 1 && (args[optionIndex + 1] as string)[0] == '1');

                    if (silentMode == false)
                    {
                        if (UDCSetting.CheckIfAlreadySet(_clientId) == false)
                        {                        
                            uiStyle = UIStyle.InstallerUI;
                        }
                    }
                }
                else
                {
                    uiStyle = UIStyle.MainUI;
                }

                // Reached on every branch, so a locale is stored even on silent launches.
                optionIndex = args.IndexOf(CULTURE_STR);
                if (optionIndex != -1 && optionIndex < args.Count - 1)
                {
                    string langCode = (args[optionIndex + 1] as string);
                    // A value such as "9," becomes "9", which maps to en-US and is saved as the
                    // new language.
                    if (langCode[langCode.Length - 1] == ',') // strip a trailing ','
                    {
                        langCode = langCode.Substring(0, langCode.Length - 1);
                    }

                    // A non-numeric value throws here and the catch turns the whole result into
                    // NoUI, even after an on/off switch was already written.
                    var lcid = Convert.ToInt32(langCode);
                    var langStr = GetLangString(lcid);
                    if (langStr != null)
                    {
                        _langString = langStr;
                        UDCSetting.WriteUDCRegEntry(_langRegKey, _langString);
                    }
                }
            }
            catch (Exception)
            {
                uiStyle = UIStyle.NoUI;
            }

            return uiStyle;
        }

        /// <summary>
        /// Returns an empty string when the option is absent or is the last token; matching is
        /// exact and case-sensitive.
        /// </summary>
        private static String GetArgValue(ArrayList args, String argName)
        {
            int index = args.IndexOf(argName);
            if (index != -1 && index < args.Count - 1)
            {
                return (args[index + 1] as string);
            }

            return "";
        }
    }		
}
