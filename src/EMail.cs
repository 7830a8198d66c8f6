/*
 * Wraps System.Net.Mail for one asynchronous SMTP send. The caller sets the public fields and adds
 * recipients and attachments to a single MailMessage, then calls SendMail. SendMail copies the
 * fields into the message, builds an SmtpClient and starts SendAsync. When the send ends,
 * SendCompleted disposes the message and raises EMailSent with the framework's
 * AsyncCompletedEventArgs, whose Cancelled and Error properties tell how it ended.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Net.Mail;

namespace WelroMex
{
    public delegate void DelegateEMailSent(object sender, EMailSendingEventArgs e);

    /// <summary>
    /// Carries the framework's completion arguments unchanged, so handlers read Cancelled and Error
    /// through GetEventArgs.
    /// </summary>
    public class EMailSendingEventArgs : EventArgs
    {
        private AsyncCompletedEventArgs eaEventArgs;

        public EMailSendingEventArgs(AsyncCompletedEventArgs eaArgs)
        {
            eaEventArgs = eaArgs;
        }

        public AsyncCompletedEventArgs GetEventArgs
        {
            get { return eaEventArgs; }
        }
    }

    /// <summary>
    /// One message sent over SMTP, asynchronously; EMailSent is raised when the send ends.
    /// </summary>
    public class EMail
    {
        public event DelegateEMailSent EMailSent;

        public string SMTPServer = "";
        public int SMTPPort = 25;
        public string SMTPUserName = "";
        public string SMTPPassword = "";
        public bool SMTPEnableSSL = false;
        public string FromAddress = "";
        public string FromName = "";
        // 0 Normal, 1 Low, 2 High, as System.Net.Mail.MailPriority
        public int PriorityIndex = 0;
        public string Subject = "";
        public string Body = "";
        /// <summary>
        /// Set only by failing AddAttachment or SendMail calls and never cleared, so it is
        /// meaningful only after one of them returns false.
        /// </summary>
        public string LastError = "";

        private MailMessage mmMessage = new MailMessage();
        /// <summary>
        /// Stays null until SendMail runs, so CancelSending before that does nothing.
        /// </summary>
        private SmtpClient scClient;

        public void AddTo(string sAddress)
        {
            mmMessage.To.Add(sAddress);
        }

        public void AddCc(string sAddress)
        {
            mmMessage.CC.Add(sAddress);
        }

        public void AddBcc(string sAddress)
        {
            mmMessage.Bcc.Add(sAddress);
        }

        public bool AddAttachment(string sFileName)
        {
            try
            {
                // The Attachment constructor opens the file, so a missing or unreadable file
                // throws here and is turned into false with LastError.
                mmMessage.Attachments.Add(new Attachment(sFileName));
                return true;
            }
            catch (Exception e)
            {
                LastError = string.Format("Cannot attach '{0}': {1}", sFileName, e.Message);
                return false;
            }
        }

        /// <summary>
        /// Starts the send; false with LastError when it cannot start.
        /// </summary>
        public bool SendMail()
        {
            try
            {
                // An empty or malformed FromAddress makes MailAddress throw; the catch below turns
                // that into false.
                mmMessage.From = new MailAddress(FromAddress, FromName);
                mmMessage.Subject = Subject;
                mmMessage.Body = Body;
                // The cast works because the index order Normal 0, Low 1, High 2 matches
                // MailPriority.
                mmMessage.Priority = (MailPriority)PriorityIndex;

                scClient = new SmtpClient(SMTPServer, SMTPPort);
                scClient.EnableSsl = SMTPEnableSSL;
                // Credentials are set only when a user name is given; otherwise the client keeps
                // its default credentials.
                if (SMTPUserName != "")
                    scClient.Credentials = new NetworkCredential(SMTPUserName, SMTPPassword);
                scClient.SendCompleted += new SendCompletedEventHandler(SendCompleted);
                // Returns as soon as the send is queued, so true means started, not delivered; the
                // outcome arrives through SendCompleted.
                scClient.SendAsync(mmMessage, null);
                return true;
            }
            catch (Exception e)
            {
                // Disposing releases the attachment files even though the send never started.
                mmMessage.Dispose();
                LastError = e.Message;
                return false;
            }
        }

        public void CancelSending()
        {
            if (scClient != null)
                scClient.SendAsyncCancel();
        }

        private void SendCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Releases the attached files, so the ZIP can be deleted.
            mmMessage.Dispose();
            if (EMailSent != null)
                EMailSent(this, new EMailSendingEventArgs(e));
        }
    }
}
