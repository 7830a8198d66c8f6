/*
 * Edits and sends one interactive SMTP job. On load, the fields are filled from Program's static
 * job values. On Send, the three address lists are validated, the values are written back to
 * Program, and Program.SendEmail and WaitForEndOfSending run while Send stays disabled. The form
 * closes only when Program.SendingOK is set.
 */
using System;
using System.Windows.Forms;

namespace WelroMex
{
    /// <summary>
    /// The send window of an interactive SMTP job.
    /// </summary>
    public partial class frmSendEmail : Form
    {
        public frmSendEmail()
        {
            InitializeComponent();
        }

        private void frmSendEmail_Load(object sender, EventArgs e)
        {
            txtSender.Text = Program.sSender;
            txtTo.Text = Program.sTOs;
            txtCc.Text = Program.sCCs;
            txtBcc.Text = Program.sBCCs;
            txtSubject.Text = Program.sSubject;
            txtBody.Text = Program.sBody;
            // The list holds Normal, Low, High in the order EMail casts to MailPriority.
            cmbPriority.SelectedIndex = Program.Priority;
            txtAttachments.Text = Program.GetAttachmentString();
            ActiveControl = txtTo;
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // To must contain at least one address, while Cc and Bcc may be empty. The checks
            // short-circuit, so only the first failing list shows its message.
            if (!Common.ValidateEmailAddresses(txtTo.Text, true, true) ||
                !Common.ValidateEmailAddresses(txtCc.Text, false, true) ||
                !Common.ValidateEmailAddresses(txtBcc.Text, false, true))
                return;

            // Values are copied back only after validation, so rejected input leaves Program's
            // values untouched.
            Program.sSender = txtSender.Text;
            Program.sTOs = txtTo.Text;
            Program.sCCs = txtCc.Text;
            Program.sBCCs = txtBcc.Text;
            Program.sSubject = txtSubject.Text;
            Program.sBody = txtBody.Text;
            Program.Priority = cmbPriority.SelectedIndex;

            // Send stays disabled while the send is under way; Cancel then cancels it.
            btnSend.Enabled = false;
            // btnCancel_Click reads this flag to decide between cancelling the send and closing
            // the form.
            Program.SendingInProgress = true;
            if (Program.SendEmail())
                Program.WaitForEndOfSending();
            Program.SendingInProgress = false;
            btnSend.Enabled = true;

            // On failure the form stays open, so the user can change values and send again.
            if (Program.SendingOK)
                Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (Program.SendingInProgress)
                Program.Email.CancelSending();
            else
                Close();
        }
    }
}
