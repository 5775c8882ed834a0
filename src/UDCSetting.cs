/*
 * Wraps the native settings core and two window functions in static methods that let no exception
 * escape: each catches, reports through DebugPrint and returns false or the buffer's text.
 * Per-client calls pass the id from the command line, while ReadUDCRegEntry and WriteUDCRegEntry
 * pass an empty id for settings shared by all clients, such as Path and Language. DebugPrint shows
 * at most one message box per run, and only after EnableDebug has been set.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Reflection;

using NationalInstruments.CEIP.SettingsUI.Properties;
using NationalInstruments.CEIP.SettingsUI;

namespace NationalInstruments.CEIP.SettingsUI
{
    internal enum UIStyle
    {
        NoUI,
        InstallerUI,
        MainUI
    };

    /// <summary>
    /// None means no choice is stored for the client; the dialog uses it to pick its single-button
    /// layout.
    /// </summary>
    public enum UDCState
    {
        None,
        Enabled,
        Disabled
    };

    internal static class UDCSetting
    {		
		private const String CEIPPathRegEntry = "Path";
		private const String CEIPCommonRegKey = "CEIPCommon";
        /// <summary>
        /// CheckIfAlreadySet counts any value read under this name as a stored choice.
        /// </summary>
        private const String CEIPEnabledKey = "DoNotSend";        
        
        private const string _nativeLibraryName = "niceipcore.dll";

        [DllImport(_nativeLibraryName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int UDCCoreIsEnabledForClient(string clientId);

        [DllImport(_nativeLibraryName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void UDCCoreEnableForClient(string clientId, int enabled);

        [DllImport(_nativeLibraryName, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern int UDCCoreGetVLAValue();

        [DllImport(_nativeLibraryName, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
		public static extern int UDCCoreReadSetting( string clientId, string name, StringBuilder value, int valueLen );

		[DllImport(_nativeLibraryName, CallingConvention=CallingConvention.Cdecl, CharSet=CharSet.Ansi)]
        public static extern void UDCCoreWriteSetting(string clientId, string name, string value);

		[DllImport("user32.dll", CallingConvention=CallingConvention.StdCall, CharSet=CharSet.Ansi)]
		static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("user32.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
		public static extern bool IsWindow(IntPtr hWnd);
        
        /// <summary>
        /// Set while parsing -ceipDebugMode, so errors raised earlier, e.g. in CreateRegEntries,
        /// are never shown.
        /// </summary>
        public static bool EnableDebug;
		private static bool gShownMessageBox;

        public static bool IsUsingVLASetting()
        {
            // Only a native result of exactly 1 counts; if the core cannot be called the result
            // stays false.
            var isVLA = false;
            try
            {
				// Read from core
				isVLA = UDCCoreGetVLAValue() == 1;
            }
            catch (Exception exc)
            {
                DebugPrint(exc.ToString());
            }
            return isVLA;
        }
        
        public static bool CheckIfAlreadySet(string clientId)
        {
            var enabledSet = false;
            try
            {
                // Read from core
                var value = new StringBuilder(256);
                // The buffer's capacity of 256 is passed as its length; a result above zero is
                // taken as a stored value.
                int readSize = UDCCoreReadSetting(clientId, CEIPEnabledKey, value, value.Capacity);
                enabledSet = (readSize > 0);
            }
            catch (Exception exc)
            {
                DebugPrint(exc.ToString());
            }

            return enabledSet;
        }
        
        public static bool IsUDCEnabled(string clientId)
        {
            var enabledSet = false;
            try
            {
                // Read from core
                enabledSet = (UDCCoreIsEnabledForClient(clientId) == 1);
            }
            catch (Exception exc)
            {
                DebugPrint(exc.ToString());
            }

            return enabledSet;
        }
        public static void SetUDCEnabled(string clientId, bool enabled)
        {
            try
            {
                // Write to core
                UDCCoreEnableForClient(clientId, enabled ? 1 : 0);
            }
            catch (Exception exc)
            {
                DebugPrint(exc.ToString());
            }
        }

        public static void CreateRegEntries()
        {
            try
            {
                // Writes only when Path is empty, keeping any folder already stored; the value is
                // the folder holding this assembly.
                if (ReadUDCRegEntry(CEIPPathRegEntry).Length <= 0)
                {
                    // CEIPCommon directory
                    var thisLocation = Assembly.GetExecutingAssembly().Location;
                    WriteUDCRegEntry(CEIPPathRegEntry, Path.GetDirectoryName(thisLocation));	
                }
            }
            catch (Exception exc)
            {
                DebugPrint(exc.ToString());
            }
        }
        
        public static string ReadUDCRegEntry(string key)
        {
            var readString = new StringBuilder(256);
            try
            {
				// The returned count is ignored; the buffer text is returned, and it is empty if
				// nothing was copied into it.
				UDCCoreReadSetting(String.Empty, key, readString, readString.Capacity);
			}
            catch (Exception exc)
            {
                DebugPrint(exc.ToString());
            }
            return readString.ToString();
        }
        
        public static void WriteUDCRegEntry(string key, string value)
        {
            try
            {
				// Write to core
                UDCCoreWriteSetting(String.Empty, key, value);
            }
            catch (Exception exc)
            {
                DebugPrint(exc.ToString());
            }
        }

        /// <summary>
        /// Acts only when exactly two processes share this executable's name; whichever listed
        /// first has a live main window gets focus, otherwise the second one does. Main calls this
        /// before creating any form, so this process's own handle fails IsWindow. With one or three
        /// or more copies nothing happens.
        /// </summary>
        public static void BringOtherInstanceToForeground()
        {
            try
            {
                var currentExecutablePath = Process.GetCurrentProcess().MainModule.FileName;
                var processName = Path.GetFileNameWithoutExtension(currentExecutablePath);
                var allProcesses = Process.GetProcessesByName(processName);
                if (allProcesses.Length == 2)
                {
                    if (IsWindow(allProcesses[0].MainWindowHandle))
                    {
                        SetForegroundWindow(allProcesses[0].MainWindowHandle);
                    }
                    else
                    {
                        SetForegroundWindow(allProcesses[1].MainWindowHandle);
                    }
                }
            }
            catch (Exception exc)
            {
                DebugPrint(exc.ToString());
            }
        }

        private static void DebugPrint(string msg)
        {
            if (EnableDebug && !gShownMessageBox)
            {
                // Set before Show so the box appears once per run even if later failures are
                // reported while it is open.
                gShownMessageBox = true;
                MessageBox.Show(msg);
            }
        }
    }
}
