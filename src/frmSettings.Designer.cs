namespace WelroMex
{
    partial class frmSettings
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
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
            this.lblSenderClient = new System.Windows.Forms.Label();
            this.cmbSenderClient = new System.Windows.Forms.ComboBox();
            this.lblSMTPServer = new System.Windows.Forms.Label();
            this.txtSMTPServer = new System.Windows.Forms.TextBox();
            this.lblSMTPPort = new System.Windows.Forms.Label();
            this.nudSMTPPort = new System.Windows.Forms.NumericUpDown();
            this.lblSMTPUserName = new System.Windows.Forms.Label();
            this.txtSMTPUserName = new System.Windows.Forms.TextBox();
            this.lblSMTPPassword = new System.Windows.Forms.Label();
            this.txtSMTPPassword = new System.Windows.Forms.TextBox();
            this.chkSMTPEnableSSL = new System.Windows.Forms.CheckBox();
            this.chkEmailSendSilently = new System.Windows.Forms.CheckBox();
            this.lblEmailSender = new System.Windows.Forms.Label();
            this.txtEmailSender = new System.Windows.Forms.TextBox();
            this.lblEmailTo = new System.Windows.Forms.Label();
            this.txtEmailTo = new System.Windows.Forms.TextBox();
            this.lblEmailCc = new System.Windows.Forms.Label();
            this.txtEmailCc = new System.Windows.Forms.TextBox();
            this.lblEmailBcc = new System.Windows.Forms.Label();
            this.txtEmailBcc = new System.Windows.Forms.TextBox();
            this.lblEmailSubject = new System.Windows.Forms.Label();
            this.txtEmailSubject = new System.Windows.Forms.TextBox();
            this.lblEmailBody = new System.Windows.Forms.Label();
            this.txtEmailBody = new System.Windows.Forms.TextBox();
            this.chkLoggingEnabled = new System.Windows.Forms.CheckBox();
            this.lblLoggingDirectory = new System.Windows.Forms.Label();
            this.txtLoggingDirectory = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.nudSMTPPort)).BeginInit();
            this.SuspendLayout();
            this.lblSenderClient.Location = new System.Drawing.Point(12, 15);
            this.lblSenderClient.Name = "lblSenderClient";
            this.lblSenderClient.Size = new System.Drawing.Size(110, 20);
            this.lblSenderClient.Text = "Send e-mail with:";
            this.cmbSenderClient.Location = new System.Drawing.Point(128, 12);
            this.cmbSenderClient.Name = "cmbSenderClient";
            this.cmbSenderClient.Size = new System.Drawing.Size(300, 21);
            this.cmbSenderClient.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSenderClient.Items.AddRange(new object[] { "Default e-mail client (MAPI)", "SMTP" });
            this.cmbSenderClient.TabIndex = 0;
            this.lblSMTPServer.Location = new System.Drawing.Point(12, 42);
            this.lblSMTPServer.Name = "lblSMTPServer";
            this.lblSMTPServer.Size = new System.Drawing.Size(110, 20);
            this.lblSMTPServer.Text = "SMTP server:";
            this.txtSMTPServer.Location = new System.Drawing.Point(128, 39);
            this.txtSMTPServer.Name = "txtSMTPServer";
            this.txtSMTPServer.Size = new System.Drawing.Size(300, 20);
            this.txtSMTPServer.TabIndex = 1;
            this.lblSMTPPort.Location = new System.Drawing.Point(12, 68);
            this.lblSMTPPort.Name = "lblSMTPPort";
            this.lblSMTPPort.Size = new System.Drawing.Size(110, 20);
            this.lblSMTPPort.Text = "SMTP port:";
            this.nudSMTPPort.Location = new System.Drawing.Point(128, 65);
            this.nudSMTPPort.Name = "nudSMTPPort";
            this.nudSMTPPort.Size = new System.Drawing.Size(80, 20);
            this.nudSMTPPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.nudSMTPPort.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudSMTPPort.Value = new decimal(new int[] { 25, 0, 0, 0 });
            this.nudSMTPPort.TabIndex = 2;
            this.lblSMTPUserName.Location = new System.Drawing.Point(12, 94);
            this.lblSMTPUserName.Name = "lblSMTPUserName";
            this.lblSMTPUserName.Size = new System.Drawing.Size(110, 20);
            this.lblSMTPUserName.Text = "User name:";
            this.txtSMTPUserName.Location = new System.Drawing.Point(128, 91);
            this.txtSMTPUserName.Name = "txtSMTPUserName";
            this.txtSMTPUserName.Size = new System.Drawing.Size(300, 20);
            this.txtSMTPUserName.TabIndex = 3;
            this.lblSMTPPassword.Location = new System.Drawing.Point(12, 120);
            this.lblSMTPPassword.Name = "lblSMTPPassword";
            this.lblSMTPPassword.Size = new System.Drawing.Size(110, 20);
            this.lblSMTPPassword.Text = "Password:";
            this.txtSMTPPassword.Location = new System.Drawing.Point(128, 117);
            this.txtSMTPPassword.Name = "txtSMTPPassword";
            this.txtSMTPPassword.Size = new System.Drawing.Size(300, 20);
            this.txtSMTPPassword.PasswordChar = '*';
            this.txtSMTPPassword.TabIndex = 4;
            this.chkSMTPEnableSSL.Location = new System.Drawing.Point(12, 143);
            this.chkSMTPEnableSSL.Name = "chkSMTPEnableSSL";
            this.chkSMTPEnableSSL.Size = new System.Drawing.Size(416, 20);
            this.chkSMTPEnableSSL.Text = "Use SSL";
            this.chkSMTPEnableSSL.TabIndex = 5;
            this.chkEmailSendSilently.Location = new System.Drawing.Point(12, 169);
            this.chkEmailSendSilently.Name = "chkEmailSendSilently";
            this.chkEmailSendSilently.Size = new System.Drawing.Size(416, 20);
            this.chkEmailSendSilently.Text = "Send e-mails silently, with these values:";
            this.chkEmailSendSilently.TabIndex = 6;
            this.lblEmailSender.Location = new System.Drawing.Point(12, 198);
            this.lblEmailSender.Name = "lblEmailSender";
            this.lblEmailSender.Size = new System.Drawing.Size(110, 20);
            this.lblEmailSender.Text = "Sender name:";
            this.txtEmailSender.Location = new System.Drawing.Point(128, 195);
            this.txtEmailSender.Name = "txtEmailSender";
            this.txtEmailSender.Size = new System.Drawing.Size(300, 20);
            this.txtEmailSender.TabIndex = 7;
            this.lblEmailTo.Location = new System.Drawing.Point(12, 224);
            this.lblEmailTo.Name = "lblEmailTo";
            this.lblEmailTo.Size = new System.Drawing.Size(110, 20);
            this.lblEmailTo.Text = "To:";
            this.txtEmailTo.Location = new System.Drawing.Point(128, 221);
            this.txtEmailTo.Name = "txtEmailTo";
            this.txtEmailTo.Size = new System.Drawing.Size(300, 20);
            this.txtEmailTo.TabIndex = 8;
            this.lblEmailCc.Location = new System.Drawing.Point(12, 250);
            this.lblEmailCc.Name = "lblEmailCc";
            this.lblEmailCc.Size = new System.Drawing.Size(110, 20);
            this.lblEmailCc.Text = "Cc:";
            this.txtEmailCc.Location = new System.Drawing.Point(128, 247);
            this.txtEmailCc.Name = "txtEmailCc";
            this.txtEmailCc.Size = new System.Drawing.Size(300, 20);
            this.txtEmailCc.TabIndex = 9;
            this.lblEmailBcc.Location = new System.Drawing.Point(12, 276);
            this.lblEmailBcc.Name = "lblEmailBcc";
            this.lblEmailBcc.Size = new System.Drawing.Size(110, 20);
            this.lblEmailBcc.Text = "Bcc:";
            this.txtEmailBcc.Location = new System.Drawing.Point(128, 273);
            this.txtEmailBcc.Name = "txtEmailBcc";
            this.txtEmailBcc.Size = new System.Drawing.Size(300, 20);
            this.txtEmailBcc.TabIndex = 10;
            this.lblEmailSubject.Location = new System.Drawing.Point(12, 302);
            this.lblEmailSubject.Name = "lblEmailSubject";
            this.lblEmailSubject.Size = new System.Drawing.Size(110, 20);
            this.lblEmailSubject.Text = "Subject:";
            this.txtEmailSubject.Location = new System.Drawing.Point(128, 299);
            this.txtEmailSubject.Name = "txtEmailSubject";
            this.txtEmailSubject.Size = new System.Drawing.Size(300, 20);
            this.txtEmailSubject.TabIndex = 11;
            this.lblEmailBody.Location = new System.Drawing.Point(12, 328);
            this.lblEmailBody.Name = "lblEmailBody";
            this.lblEmailBody.Size = new System.Drawing.Size(110, 20);
            this.lblEmailBody.Text = "Body:";
            this.txtEmailBody.Location = new System.Drawing.Point(128, 325);
            this.txtEmailBody.Name = "txtEmailBody";
            this.txtEmailBody.Size = new System.Drawing.Size(300, 80);
            this.txtEmailBody.Multiline = true;
            this.txtEmailBody.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtEmailBody.TabIndex = 12;
            this.chkLoggingEnabled.Location = new System.Drawing.Point(12, 411);
            this.chkLoggingEnabled.Name = "chkLoggingEnabled";
            this.chkLoggingEnabled.Size = new System.Drawing.Size(416, 20);
            this.chkLoggingEnabled.Text = "Write a log";
            this.chkLoggingEnabled.TabIndex = 13;
            this.lblLoggingDirectory.Location = new System.Drawing.Point(12, 440);
            this.lblLoggingDirectory.Name = "lblLoggingDirectory";
            this.lblLoggingDirectory.Size = new System.Drawing.Size(110, 20);
            this.lblLoggingDirectory.Text = "Logging folder:";
            this.txtLoggingDirectory.Location = new System.Drawing.Point(128, 437);
            this.txtLoggingDirectory.Name = "txtLoggingDirectory";
            this.txtLoggingDirectory.Size = new System.Drawing.Size(300, 20);
            this.txtLoggingDirectory.TabIndex = 14;
            this.btnOK.Location = new System.Drawing.Point(272, 467);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            this.btnOK.TabIndex = 15;
            this.btnCancel.Location = new System.Drawing.Point(353, 467);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.btnCancel.TabIndex = 16;
            // 
            // frmSettings
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(440, 502);
            this.Controls.Add(this.lblSenderClient);
            this.Controls.Add(this.cmbSenderClient);
            this.Controls.Add(this.lblSMTPServer);
            this.Controls.Add(this.txtSMTPServer);
            this.Controls.Add(this.lblSMTPPort);
            this.Controls.Add(this.nudSMTPPort);
            this.Controls.Add(this.lblSMTPUserName);
            this.Controls.Add(this.txtSMTPUserName);
            this.Controls.Add(this.lblSMTPPassword);
            this.Controls.Add(this.txtSMTPPassword);
            this.Controls.Add(this.chkSMTPEnableSSL);
            this.Controls.Add(this.chkEmailSendSilently);
            this.Controls.Add(this.lblEmailSender);
            this.Controls.Add(this.txtEmailSender);
            this.Controls.Add(this.lblEmailTo);
            this.Controls.Add(this.txtEmailTo);
            this.Controls.Add(this.lblEmailCc);
            this.Controls.Add(this.txtEmailCc);
            this.Controls.Add(this.lblEmailBcc);
            this.Controls.Add(this.txtEmailBcc);
            this.Controls.Add(this.lblEmailSubject);
            this.Controls.Add(this.txtEmailSubject);
            this.Controls.Add(this.lblEmailBody);
            this.Controls.Add(this.txtEmailBody);
            this.Controls.Add(this.chkLoggingEnabled);
            this.Controls.Add(this.lblLoggingDirectory);
            this.Controls.Add(this.txtLoggingDirectory);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "E-mail settings";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmSettings_FormClosed);
            this.Load += new System.EventHandler(this.frmSettings_Load);
            ((System.ComponentModel.ISupportInitialize)(this.nudSMTPPort)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblSenderClient;
        private System.Windows.Forms.ComboBox cmbSenderClient;
        private System.Windows.Forms.Label lblSMTPServer;
        private System.Windows.Forms.TextBox txtSMTPServer;
        private System.Windows.Forms.Label lblSMTPPort;
        private System.Windows.Forms.NumericUpDown nudSMTPPort;
        private System.Windows.Forms.Label lblSMTPUserName;
        private System.Windows.Forms.TextBox txtSMTPUserName;
        private System.Windows.Forms.Label lblSMTPPassword;
        private System.Windows.Forms.TextBox txtSMTPPassword;
        private System.Windows.Forms.CheckBox chkSMTPEnableSSL;
        private System.Windows.Forms.CheckBox chkEmailSendSilently;
        private System.Windows.Forms.Label lblEmailSender;
        private System.Windows.Forms.TextBox txtEmailSender;
        private System.Windows.Forms.Label lblEmailTo;
        private System.Windows.Forms.TextBox txtEmailTo;
        private System.Windows.Forms.Label lblEmailCc;
        private System.Windows.Forms.TextBox txtEmailCc;
        private System.Windows.Forms.Label lblEmailBcc;
        private System.Windows.Forms.TextBox txtEmailBcc;
        private System.Windows.Forms.Label lblEmailSubject;
        private System.Windows.Forms.TextBox txtEmailSubject;
        private System.Windows.Forms.Label lblEmailBody;
        private System.Windows.Forms.TextBox txtEmailBody;
        private System.Windows.Forms.CheckBox chkLoggingEnabled;
        private System.Windows.Forms.Label lblLoggingDirectory;
        private System.Windows.Forms.TextBox txtLoggingDirectory;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
    }
}
