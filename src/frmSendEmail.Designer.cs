namespace WelroMex
{
    partial class frmSendEmail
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
            this.lblSender = new System.Windows.Forms.Label();
            this.txtSender = new System.Windows.Forms.TextBox();
            this.lblTo = new System.Windows.Forms.Label();
            this.txtTo = new System.Windows.Forms.TextBox();
            this.lblCc = new System.Windows.Forms.Label();
            this.txtCc = new System.Windows.Forms.TextBox();
            this.lblBcc = new System.Windows.Forms.Label();
            this.txtBcc = new System.Windows.Forms.TextBox();
            this.lblSubject = new System.Windows.Forms.Label();
            this.txtSubject = new System.Windows.Forms.TextBox();
            this.lblPriority = new System.Windows.Forms.Label();
            this.cmbPriority = new System.Windows.Forms.ComboBox();
            this.lblAttachments = new System.Windows.Forms.Label();
            this.txtAttachments = new System.Windows.Forms.TextBox();
            this.txtBody = new System.Windows.Forms.TextBox();
            this.btnSend = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.lblSender.Location = new System.Drawing.Point(12, 15);
            this.lblSender.Name = "lblSender";
            this.lblSender.Size = new System.Drawing.Size(80, 20);
            this.lblSender.Text = "From:";
            this.txtSender.Location = new System.Drawing.Point(98, 12);
            this.txtSender.Name = "txtSender";
            this.txtSender.Size = new System.Drawing.Size(374, 20);
            this.txtSender.TabIndex = 1;
            this.lblTo.Location = new System.Drawing.Point(12, 41);
            this.lblTo.Name = "lblTo";
            this.lblTo.Size = new System.Drawing.Size(80, 20);
            this.lblTo.Text = "To:";
            this.txtTo.Location = new System.Drawing.Point(98, 38);
            this.txtTo.Name = "txtTo";
            this.txtTo.Size = new System.Drawing.Size(374, 20);
            this.txtTo.TabIndex = 0;
            this.lblCc.Location = new System.Drawing.Point(12, 67);
            this.lblCc.Name = "lblCc";
            this.lblCc.Size = new System.Drawing.Size(80, 20);
            this.lblCc.Text = "Cc:";
            this.txtCc.Location = new System.Drawing.Point(98, 64);
            this.txtCc.Name = "txtCc";
            this.txtCc.Size = new System.Drawing.Size(374, 20);
            this.txtCc.TabIndex = 2;
            this.lblBcc.Location = new System.Drawing.Point(12, 93);
            this.lblBcc.Name = "lblBcc";
            this.lblBcc.Size = new System.Drawing.Size(80, 20);
            this.lblBcc.Text = "Bcc:";
            this.txtBcc.Location = new System.Drawing.Point(98, 90);
            this.txtBcc.Name = "txtBcc";
            this.txtBcc.Size = new System.Drawing.Size(374, 20);
            this.txtBcc.TabIndex = 3;
            this.lblSubject.Location = new System.Drawing.Point(12, 119);
            this.lblSubject.Name = "lblSubject";
            this.lblSubject.Size = new System.Drawing.Size(80, 20);
            this.lblSubject.Text = "Subject:";
            this.txtSubject.Location = new System.Drawing.Point(98, 116);
            this.txtSubject.Name = "txtSubject";
            this.txtSubject.Size = new System.Drawing.Size(374, 20);
            this.txtSubject.TabIndex = 4;
            this.lblPriority.Location = new System.Drawing.Point(12, 145);
            this.lblPriority.Name = "lblPriority";
            this.lblPriority.Size = new System.Drawing.Size(80, 20);
            this.lblPriority.Text = "Priority:";
            this.cmbPriority.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPriority.Items.AddRange(new object[] { "Normal", "Low", "High" });
            this.cmbPriority.Location = new System.Drawing.Point(98, 142);
            this.cmbPriority.Name = "cmbPriority";
            this.cmbPriority.Size = new System.Drawing.Size(120, 21);
            this.cmbPriority.TabIndex = 5;
            this.lblAttachments.Location = new System.Drawing.Point(12, 172);
            this.lblAttachments.Name = "lblAttachments";
            this.lblAttachments.Size = new System.Drawing.Size(80, 20);
            this.lblAttachments.Text = "Attachments:";
            this.txtAttachments.Location = new System.Drawing.Point(98, 169);
            this.txtAttachments.Name = "txtAttachments";
            this.txtAttachments.ReadOnly = true;
            this.txtAttachments.Size = new System.Drawing.Size(374, 20);
            this.txtAttachments.TabStop = false;
            this.txtBody.Location = new System.Drawing.Point(12, 198);
            this.txtBody.Multiline = true;
            this.txtBody.Name = "txtBody";
            this.txtBody.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtBody.Size = new System.Drawing.Size(460, 160);
            this.txtBody.TabIndex = 6;
            this.btnSend.Location = new System.Drawing.Point(316, 368);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(75, 23);
            this.btnSend.TabIndex = 7;
            this.btnSend.Text = "Send";
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            this.btnCancel.Location = new System.Drawing.Point(397, 368);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 8;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.AcceptButton = this.btnSend;
            this.ClientSize = new System.Drawing.Size(484, 403);
            this.Controls.Add(this.lblSender);
            this.Controls.Add(this.txtSender);
            this.Controls.Add(this.lblTo);
            this.Controls.Add(this.txtTo);
            this.Controls.Add(this.lblCc);
            this.Controls.Add(this.txtCc);
            this.Controls.Add(this.lblBcc);
            this.Controls.Add(this.txtBcc);
            this.Controls.Add(this.lblSubject);
            this.Controls.Add(this.txtSubject);
            this.Controls.Add(this.lblPriority);
            this.Controls.Add(this.cmbPriority);
            this.Controls.Add(this.lblAttachments);
            this.Controls.Add(this.txtAttachments);
            this.Controls.Add(this.txtBody);
            this.Controls.Add(this.btnSend);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSendEmail";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Send e-mail";
            this.Load += new System.EventHandler(this.frmSendEmail_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label lblSender;
        private System.Windows.Forms.TextBox txtSender;
        private System.Windows.Forms.Label lblTo;
        private System.Windows.Forms.TextBox txtTo;
        private System.Windows.Forms.Label lblCc;
        private System.Windows.Forms.TextBox txtCc;
        private System.Windows.Forms.Label lblBcc;
        private System.Windows.Forms.TextBox txtBcc;
        private System.Windows.Forms.Label lblSubject;
        private System.Windows.Forms.TextBox txtSubject;
        private System.Windows.Forms.Label lblPriority;
        private System.Windows.Forms.ComboBox cmbPriority;
        private System.Windows.Forms.Label lblAttachments;
        private System.Windows.Forms.TextBox txtAttachments;
        private System.Windows.Forms.TextBox txtBody;
        private System.Windows.Forms.Button btnSend;
        private System.Windows.Forms.Button btnCancel;
    }
}
