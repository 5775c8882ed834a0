/*
 * Tests the program's command-line handling in two ways. Run launches the built assembly under
 * mono as its own process, and the test then reads the stored settings through UDCSetting.
 * CommandLine calls Program.ProcessCommandLine in-process and checks the UIStyle it returns. xUnit
 * makes a new instance for each test, so each test gets a fresh temp file, and Dispose deletes it.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace NationalInstruments.CEIP.SettingsUI.Tests
{
    /// <summary>
    /// Runs against a settings file of its own, which the stand-in core library reads from
    /// UDC_SETTINGS_FILE.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private readonly string _settingsFile = Path.GetTempFileName();

        public ProgramTests()
        {
            // The child processes that Run starts inherit this variable, so they write to the same
            // file that the assertions then read.
            Environment.SetEnvironmentVariable("UDC_SETTINGS_FILE", _settingsFile);
        }

        public void Dispose()
        {
            File.Delete(_settingsFile);
        }

        private static UIStyle CommandLine(params string[] options)
        {
            var args = new ArrayList { "Program.exe" };
            args.AddRange(options);
            return Program.ProcessCommandLine(args);
        }

        /// <summary>
        /// Starts Program.exe under mono, as a user or an installer does.
        /// </summary>
        private static void Run(string options)
        {
            // The assembly path is quoted so that a path with spaces stays one argument to mono.
            // UseShellExecute false starts mono directly.
            var start = new ProcessStartInfo("mono", "\"" + typeof(Program).Assembly.Location + "\" " + options) { UseShellExecute = false };
            using (var program = Process.Start(start))
            {
                // The test fails if the program runs past 60 seconds or exits with a nonzero code.
                Assert.True(program.WaitForExit(60000));
                Assert.Equal(0, program.ExitCode);
            }
        }

        [Fact]
        public void SilentSetStoresTheChoiceAndTheInstallPath()
        {
            Run("-NICEIPNOSEND 1 -clientId A");

            // Storing a choice for client A leaves client B unset.
            Assert.True(UDCSetting.CheckIfAlreadySet("A"));
            Assert.False(UDCSetting.IsUDCEnabled("A"));
            Assert.False(UDCSetting.CheckIfAlreadySet("B"));
            Assert.Equal(Path.GetDirectoryName(typeof(Program).Assembly.Location), UDCSetting.ReadUDCRegEntry("Path"));
        }

        [Fact]
        public void InstallerLaunchPromptsOnlyWhenNothingIsStoredAndModeIsNotOne()
        {
            // With nothing stored, a missing mode prompts and mode 1 does not. After A is stored,
            // only A stops prompting.
            Assert.Equal(UIStyle.InstallerUI, CommandLine("-metalaunched", "-clientId", "A"));
            Assert.Equal(UIStyle.NoUI, CommandLine("-metalaunched", "-mode", "1", "-clientId", "A"));

            UDCSetting.SetUDCEnabled("A", true);
            Assert.Equal(UIStyle.NoUI, CommandLine("-metalaunched", "-clientId", "A"));
            Assert.Equal(UIStyle.InstallerUI, CommandLine("-metalaunched", "-clientId", "B"));
        }

        [Fact]
        public void LocaleStoresAListedLanguageAndIgnoresOthers()
        {
            Run("-NICEIPNOSEND 0 -locale 3");
            // A locale of 3 leaves Language empty. A locale of 7 followed by a comma stores de-DE.
            Assert.Equal("", UDCSetting.ReadUDCRegEntry("Language"));

            Run("-NICEIPNOSEND 0 -locale 7,");
            Assert.Equal("de-DE", UDCSetting.ReadUDCRegEntry("Language"));
        }

        [Fact]
        public void NonNumericLocaleYieldsNoUI()
        {
            Assert.Equal(UIStyle.NoUI, CommandLine("-locale", "seven"));
        }
    }
}
