/*
 * Builds UdcSettingsUI directly from a starting state, a volume-licence flag, a culture and a
 * title prefix. The tests then find child controls by name and click them to check which buttons
 * show, whether the form may close, and the resulting UdcState. Find searches nested controls and
 * takes the first match, so a missing name throws.
 */
using System.Globalization;
using System.Windows.Forms;
using NationalInstruments.CEIP.SettingsUI.Properties;
using Xunit;

namespace NationalInstruments.CEIP.SettingsUI.Tests
{
    public class UdcSettingsUITests
    {
        private static readonly CultureInfo English = new CultureInfo("en-US");

        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        [Fact]
        public void TwoButtonModeShowsTheStoredChoiceAndCancelKeepsIt()
        {
            using (var form = new UdcSettingsUI(UDCState.Enabled, false, English, ""))
            {
                // Show comes before the Visible checks, because controls on a form that was never
                // shown report Visible as false.
                form.Show();
                Assert.True(Find<RadioButton>(form, "radioButtonYes").Checked);
                Assert.True(Find<Button>(form, "OKButton1").Visible);

                // UdcState changes as soon as the radio is clicked, before any button confirms it.
                Find<RadioButton>(form, "radioButtonNo").PerformClick();
                Assert.Equal(UDCState.Disabled, form.UdcState);

                Find<Button>(form, "CancelButton1").PerformClick();
                Assert.Equal(DialogResult.Cancel, form.DialogResult);
            }
        }

        [Fact]
        public void ForcedChoiceRefusesToCloseUntilAPickIsConfirmed()
        {
            using (var form = new UdcSettingsUI(UDCState.None, false, English, ""))
            {
                var button = Find<Button>(form, "CancelButton1");
                bool oneButton = false, enabledBeforePick = true, refusedClose = false;
                // The checks run inside Shown because ShowDialog blocks until the form closes.
                // Close is expected to be refused while nothing is picked, and after No is picked,
                // the single visible button ends the dialog with OK.
                form.Shown += (sender, e) =>
                {
                    oneButton = button.Visible && !Find<Button>(form, "OKButton1").Visible;
                    enabledBeforePick = button.Enabled;
                    form.Close();
                    refusedClose = form.Visible;
                    Find<RadioButton>(form, "radioButtonNo").PerformClick();
                    button.PerformClick();
                };

                Assert.Equal(DialogResult.OK, form.ShowDialog());
                Assert.True(oneButton);
                Assert.False(enabledBeforePick);
                Assert.True(refusedClose);
                Assert.Equal(UDCState.Disabled, form.UdcState);
            }
        }

        [Fact]
        public void VolumeLicenceLocksTheRadiosAndClosesFreely()
        {
            using (var form = new UdcSettingsUI(UDCState.None, true, English, ""))
            {
                form.Show();
                Assert.False(Find<RadioButton>(form, "radioButtonYes").Enabled);
                Assert.False(Find<RadioButton>(form, "radioButtonNo").Enabled);
                Assert.Equal(Resources.SETTINGS_CONTENT_VLA_TEXT, Find<TextBox>(form, "StandardText").Text);

                // With a volume licence, the button is enabled and Close succeeds even though no
                // choice was made.
                Assert.True(Find<Button>(form, "CancelButton1").Enabled);

                form.Close();
                Assert.False(form.Visible);
            }
        }

        [Fact]
        public void TheChosenCultureGivesTheTitle()
        {
            using (var form = new UdcSettingsUI(UDCState.Enabled, false, new CultureInfo("de-DE"), "Client"))
            {
                // The title is the given prefix and the German caption, joined by a colon.
                Assert.Equal("Client:Freigabe von Nutzungsdaten", form.Text);
            }
        }
    }
}
