/*
 * Loads one registry key's mail and logging settings into the form, writes every control back when
 * OK is clicked, and signals the program's finish whenever the window closes. The constructor
 * fixes the key once from the command line. After that, frmSettings_Load and btnOK_Click both
 * reach that key through the GetValue and SetValue wrappers on the one RegistryHandler, so the key
 * has to be set before the form loads. Cancel writes nothing.
 */
using System;
using System.Windows.Forms;

namespace WelroMex
{
    /// <summary>
    /// Edits the AppSettings key that the program reads.
    /// </summary>
    public partial class frmSettings : Form
    {
        /// <summary>
        /// Shared by the load and save paths; the constructor points its KeyName at the AppSettings
        /// subkey.
        /// </summary>
        private RegistryHandler rhRegistryHandler = new RegistryHandler();

        public frmSettings()
        {
            InitializeComponent();

            // A mail job names its settings key in its Settings value; otherwise the first
            // argument is the settings key.
            rhRegistryHandler.KeyName = Environment.GetCommandLineArgs()[1];
            // The Settings value has to be read while KeyName still names the job key; the
            // AppSettings subkey is appended only afterwards, in both modes.
            if (Program.UIMode == Program.UIModes.Sending_Mail)
                rhRegistryHandler.KeyName = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.Settings);
            rhRegistryHandler.KeyName += "\\" + RegistryHandler.RegistryNames[((int)RegistryHandler.RegistryBaseNameIDs.AppSettings)];
        }

        private void frmSettings_Load(object sender, EventArgs e)
        {
            // Only the exact text "1" selects the second entry; "0", an empty value or any other
            // text falls back to index 0. Saving writes the index back, so "1" comes back
            // unchanged.
            cmbSenderClient.SelectedIndex = (GetValue(RegistryHandler.RegistryNameIDs.SenderClient) == "1") ? 1 : 0;
            txtSMTPServer.Text = GetValue(RegistryHandler.RegistryNameIDs.SMTPServer);
            // Convert.ToInt32 throws on text that is not a whole number, such as an empty string,
            // and NumericUpDown.Value throws for a number outside the control's range.
            nudSMTPPort.Value = Convert.ToInt32(GetValue(RegistryHandler.RegistryNameIDs.SMTPPort));
            txtSMTPUserName.Text = GetValue(RegistryHandler.RegistryNameIDs.SMTPUserName);
            // Loading applies ShuffleChars and then HexToString, while saving applies StringToHex
            // and then ShuffleChars, so each direction runs the steps in reverse order and an
            // unchanged save keeps the stored form.
            txtSMTPPassword.Text = Common.HexToString(Common.ShuffleChars(GetValue(RegistryHandler.RegistryNameIDs.SMTPPassword)));
            // Only the exact "Yes" checks a box; saving writes "Yes" or "No", so any other stored
            // text becomes "No".
            chkSMTPEnableSSL.Checked = (GetValue(RegistryHandler.RegistryNameIDs.SMTPEnableSSL) == "Yes");
            chkEmailSendSilently.Checked = (GetValue(RegistryHandler.RegistryNameIDs.EmailSendSilently) == "Yes");
            txtEmailSender.Text = GetValue(RegistryHandler.RegistryNameIDs.EmailSender);
            txtEmailTo.Text = GetValue(RegistryHandler.RegistryNameIDs.EmailTo);
            txtEmailCc.Text = GetValue(RegistryHandler.RegistryNameIDs.EmailCc);
            txtEmailBcc.Text = GetValue(RegistryHandler.RegistryNameIDs.EmailBcc);
            txtEmailSubject.Text = GetValue(RegistryHandler.RegistryNameIDs.EmailSubject);
            txtEmailBody.Text = GetValue(RegistryHandler.RegistryNameIDs.EmailBody);
            chkLoggingEnabled.Checked = (GetValue(RegistryHandler.RegistryNameIDs.LoggingEnabled) == "Yes");
            txtLoggingDirectory.Text = GetValue(RegistryHandler.RegistryNameIDs.LoggingDirectory);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // Each value is written as soon as its SetValue runs, in this order, so an exception
            // partway through leaves the earlier values saved.
            SetValue(RegistryHandler.RegistryNameIDs.SenderClient, cmbSenderClient.SelectedIndex.ToString());
            SetValue(RegistryHandler.RegistryNameIDs.SMTPServer, txtSMTPServer.Text);
            SetValue(RegistryHandler.RegistryNameIDs.SMTPPort, nudSMTPPort.Value.ToString());
            SetValue(RegistryHandler.RegistryNameIDs.SMTPUserName, txtSMTPUserName.Text);
            SetValue(RegistryHandler.RegistryNameIDs.SMTPPassword, Common.ShuffleChars(Common.StringToHex(txtSMTPPassword.Text)));
            SetValue(RegistryHandler.RegistryNameIDs.SMTPEnableSSL, chkSMTPEnableSSL.Checked ? "Yes" : "No");
            SetValue(RegistryHandler.RegistryNameIDs.EmailSendSilently, chkEmailSendSilently.Checked ? "Yes" : "No");
            SetValue(RegistryHandler.RegistryNameIDs.EmailSender, txtEmailSender.Text);
            SetValue(RegistryHandler.RegistryNameIDs.EmailTo, txtEmailTo.Text);
            SetValue(RegistryHandler.RegistryNameIDs.EmailCc, txtEmailCc.Text);
            SetValue(RegistryHandler.RegistryNameIDs.EmailBcc, txtEmailBcc.Text);
            SetValue(RegistryHandler.RegistryNameIDs.EmailSubject, txtEmailSubject.Text);
            SetValue(RegistryHandler.RegistryNameIDs.EmailBody, txtEmailBody.Text);
            SetValue(RegistryHandler.RegistryNameIDs.LoggingEnabled, chkLoggingEnabled.Checked ? "Yes" : "No");
            SetValue(RegistryHandler.RegistryNameIDs.LoggingDirectory, txtLoggingDirectory.Text);
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// OK, Cancel and the window's own close button all end here, so RaiseFinishingEvent runs
        /// on every path.
        /// </summary>
        private void frmSettings_FormClosed(object sender, FormClosedEventArgs e)
        {
            Program.RaiseFinishingEvent();
        }

        private string GetValue(RegistryHandler.RegistryNameIDs rnID)
        {
            return rhRegistryHandler.GetValue(rnID);
        }

        private void SetValue(RegistryHandler.RegistryNameIDs rnID, string sValue)
        {
            rhRegistryHandler.SetValue(rnID, sValue);
        }
    }
}
