using System.Collections;
using Xunit;

namespace NationalInstruments.CEIP.SettingsUI.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void NonNumericLocaleYieldsNoUI()
        {
            var args = new ArrayList { "Program.exe", "-locale", "seven" };

            Assert.Equal(UIStyle.NoUI, Program.ProcessCommandLine(args));
        }
    }
}
