/*
 * Shows the modal dialog in which the user turns sending on or off for one client. The constructor
 * sets the resource culture, builds the controls, fills each text from localized resources, then
 * picks a layout: OK and Cancel when a choice is stored, or, when the state is None, one button
 * that stays disabled and a form that will not close until a radio button is picked. The radio
 * handlers update the public UdcState, which Main reads after ShowDialog together with the dialog
 * result. With a volume licence the radio buttons are locked and the form can be dismissed at
 * once.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Drawing;
using System.Security.Cryptography;
using System.Globalization;

using NationalInstruments.CEIP.SettingsUI.Properties;

namespace NationalInstruments.CEIP.SettingsUI
{
    public class UdcSettingsUI : System.Windows.Forms.Form
    {
        /// <summary>
        /// Starts as the state passed in and is overwritten by each radio pick; Cancel leaves any
        /// such change here, so Main checks the dialog result too.
        /// </summary>
        public UDCState UdcState = UDCState.None;
        private bool VLADialog;
        private string UdcUrl;
        /// <summary>
        /// True when no choice was stored; the lone visible button then reads OK and the form has
        /// no control box.
        /// </summary>
        private bool SingleButtonUI = false;
        /// <summary>
        /// Consulted by FormClosing only in single-button mode; both button handlers set it before
        /// closing.
        /// </summary>
        private bool AllowClosing = false;
        private string ClientName;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.RadioButton radioButtonYes;
        private System.Windows.Forms.RadioButton radioButtonNo;
        private System.Windows.Forms.TextBox StandardText;
        private System.Windows.Forms.LinkLabel MoreInfoLink;
        private System.Windows.Forms.TextBox StandardTextStart;
        private System.Windows.Forms.Button CancelButton1;
        private System.Windows.Forms.Button OKButton1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

        public UdcSettingsUI(UDCState udcState, bool vlaDialog, CultureInfo cultureInfo, string clientName)
        {
            // Must precede the Properties.Resources lookups below so their texts come in the
            // chosen culture.
            SetLanguage(cultureInfo);

            UdcState = udcState;
            VLADialog = vlaDialog;
            ClientName = clientName;
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.UdcUrl = Properties.Resources.SETTINGS_URL_LINK;
            this.MoreInfoLink.Text = Properties.Resources.SETTINGS_URL_TEXT;
            // A non-empty client name is put before the resource title with a colon, e.g. "Name:"
            // then the title.
            this.Text = (ClientName != "" ? (ClientName + ":") : "") + Properties.Resources.SETTINGS_DIALOG_TITLE;
            this.OKButton1.Text = Properties.Resources.SETTINGS_BUTTON_OK;
            this.CancelButton1.Text = Properties.Resources.SETTINGS_BUTTON_CANCEL;
            this.radioButtonYes.Text = Properties.Resources.SETTINGS_CHECKBOX_ENABLE;
            // Setting Checked raises CheckedChanged, which writes the same state back;
            // SingleButtonUI is still false here, so these events never enable the lone button.
            this.radioButtonYes.Checked = this.UdcState == UDCState.Enabled;
            this.radioButtonNo.Text = Properties.Resources.SETTINGS_CHECKBOX_DISABLE;
            this.radioButtonNo.Checked = this.UdcState == UDCState.Disabled;

            if (this.VLADialog)
            {
                this.radioButtonYes.Enabled = false;
                this.radioButtonNo.Enabled = false;
                this.StandardText.Text = Properties.Resources.SETTINGS_CONTENT_VLA_TEXT;
                this.StandardTextStart.Text = null;
            }
            else
            {
                this.radioButtonYes.Enabled = true;
                this.radioButtonNo.Enabled = true;
                this.StandardText.Text = Properties.Resources.SETTINGS_CONTENT_STD_TEXT;
                this.StandardTextStart.Text = Properties.Resources.SETTINGS_CONTENT_STD_TEXT_START;
            }

            this.SingleButtonUI = this.UdcState == UDCState.None;

            // Two-button mode keeps closing allowed; only single-button mode without a volume
            // licence turns it off below.
            this.AllowClosing = true;
            if (this.SingleButtonUI)
            {
                this.OKButton1.Visible = false;
                this.CancelButton1.Visible = true;
                this.CancelButton1.Enabled = this.VLADialog; // if VLA, then the dialog cannot close
                this.CancelButton1.Text = Properties.Resources.SETTINGS_BUTTON_OK;
                // The lone button answers Enter, and with CancelButton null Esc no longer closes
                // the form.
                this.AcceptButton = this.CancelButton1;
                this.CancelButton = null;
                this.ControlBox = this.VLADialog;
                this.AllowClosing = this.VLADialog;
                // Focus goes to the link, since the lone button starts disabled unless a volume
                // licence applies.
                this.MoreInfoLink.Select();
            }
            else
            {
                this.OKButton1.Visible = true;
                this.CancelButton1.Visible = true;
                this.AcceptButton = this.OKButton1;
                this.CancelButton = this.CancelButton1;
                this.ControlBox = true;
                this.OKButton1.Select();
            }

            this.StartPosition = FormStartPosition.CenterScreen;
        }

        void UdcLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start(this.UdcUrl);
        }

        // called when pressing F1 while in the main settings window
        void UdcSettingsUI_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            Process.Start(this.UdcUrl);
        }

        void radioButtonNo_CheckedChanged(object sender, EventArgs e)
        {
            // Any pick enables the lone button, which is the only way out of single-button mode.
            UdcState = UDCState.Disabled;
            if (this.SingleButtonUI)
            {
                this.CancelButton1.Enabled = true;
            }
        }

        void radioButtonYes_CheckedChanged(object sender, EventArgs e)
        {
            UdcState = UDCState.Enabled;
            if (this.SingleButtonUI)
            {
                this.CancelButton1.Enabled = true;
            }
        }

        void OKButton1_Click(object sender, EventArgs e)
        {
            // OK leads Main to write UdcState when it differs from the starting state.
            DialogResult = DialogResult.OK;
            AllowClosing = true;
            Close();
        }

        /// <summary>
        /// The designer's DialogResult.Cancel on this button is applied before this handler, so the
        /// value set here wins. In single-button mode without a volume licence it returns OK, so
        /// Main stores the pick; None then Disabled gives OK and a write of false. Closing is
        /// allowed first: setting DialogResult on a modal form may already try to close it.
        /// </summary>
        void CancelButton1_Click(object sender, EventArgs e)
        {
            AllowClosing = true;
            DialogResult = this.VLADialog || !this.SingleButtonUI ? DialogResult.Cancel : DialogResult.OK;
            Close();
        }

        void UdcSettingsUI_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Blocks every close, whatever its cause, until a button handler sets AllowClosing.
            if (this.SingleButtonUI && !AllowClosing)
            {
                e.Cancel = true; // can't close
            }
        }

        void SetLanguage(CultureInfo cultureInfo)
        {
            // Only Properties.Resources string lookups follow this culture; the designer's layout
            // resources follow the thread's UI culture, which Main sets.
            Properties.Resources.Culture = cultureInfo;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UdcSettingsUI));
            this.radioButtonYes = new System.Windows.Forms.RadioButton();
            this.radioButtonNo = new System.Windows.Forms.RadioButton();
            this.StandardText = new System.Windows.Forms.TextBox();
            this.MoreInfoLink = new System.Windows.Forms.LinkLabel();
            this.StandardTextStart = new System.Windows.Forms.TextBox();
            this.CancelButton1 = new System.Windows.Forms.Button();
            this.OKButton1 = new System.Windows.Forms.Button();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // radioButtonYes
            // 
            resources.ApplyResources(this.radioButtonYes, "radioButtonYes");
            this.radioButtonYes.Name = "radioButtonYes";
            this.radioButtonYes.TabStop = true;
            this.radioButtonYes.UseVisualStyleBackColor = true;
            this.radioButtonYes.CheckedChanged += new System.EventHandler(this.radioButtonYes_CheckedChanged);
            // 
            // radioButtonNo
            // 
            resources.ApplyResources(this.radioButtonNo, "radioButtonNo");
            this.radioButtonNo.Name = "radioButtonNo";
            this.radioButtonNo.TabStop = true;
            this.radioButtonNo.UseVisualStyleBackColor = true;
            this.radioButtonNo.CheckedChanged += new System.EventHandler(this.radioButtonNo_CheckedChanged);
            // 
            // StandardText
            // 
            resources.ApplyResources(this.StandardText, "StandardText");
            this.StandardText.BackColor = System.Drawing.SystemColors.Control;
            this.StandardText.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.StandardText.Name = "StandardText";
            this.StandardText.ReadOnly = true;
            this.StandardText.TabStop = false;
            // 
            // MoreInfoLink
            // 
            resources.ApplyResources(this.MoreInfoLink, "MoreInfoLink");
            this.MoreInfoLink.Name = "MoreInfoLink";
            this.MoreInfoLink.TabStop = true;
            this.MoreInfoLink.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.UdcLink_LinkClicked);
            // 
            // StandardTextStart
            // 
            this.StandardTextStart.BackColor = System.Drawing.SystemColors.Control;
            this.StandardTextStart.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.StandardTextStart, "StandardTextStart");
            this.StandardTextStart.Name = "StandardTextStart";
            this.StandardTextStart.TabStop = false;
            // 
            // CancelButton1
            // 
            resources.ApplyResources(this.CancelButton1, "CancelButton1");
            this.CancelButton1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelButton1.Name = "CancelButton1";
            this.CancelButton1.UseVisualStyleBackColor = true;
            this.CancelButton1.Click += new System.EventHandler(this.CancelButton1_Click);
            // 
            // OKButton1
            // 
            resources.ApplyResources(this.OKButton1, "OKButton1");
            this.OKButton1.Name = "OKButton1";
            this.OKButton1.UseVisualStyleBackColor = true;
            this.OKButton1.Click += new System.EventHandler(this.OKButton1_Click);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.OKButton1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.CancelButton1, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // UdcSettingsUI
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.BackgroundImage = NationalInstruments.CEIP.SettingsUI.Properties.Resources._617x59;
            this.CancelButton = this.CancelButton1;
            this.ControlBox = false;
            this.Controls.Add(this.StandardTextStart);
            this.Controls.Add(this.MoreInfoLink);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.radioButtonYes);
            this.Controls.Add(this.radioButtonNo);
            this.Controls.Add(this.StandardText);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UdcSettingsUI";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.TopMost = true;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UdcSettingsUI_FormClosing);
            this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.UdcSettingsUI_HelpRequested);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Launches the link label's display text through the shell as a file name or address.
        /// </summary>
        public void SettingsHelpRequested(object sender, HelpEventArgs hlpevent)
        {
            var psi = new ProcessStartInfo();
            psi.UseShellExecute = true;
            psi.FileName = this.MoreInfoLink.Text;
            Process.Start(psi);
        }
    }
}
