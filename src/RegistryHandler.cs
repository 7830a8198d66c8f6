using System;
using Microsoft.Win32;

namespace WelroMex
{
    /// <summary>
    /// Reads and writes the mail job and settings values under a key of HKEY_CURRENT_USER.
    /// </summary>
    public class RegistryHandler
    {
        // The value names are the names of these ids; a mail job numbers its attachments
        // "Attachment1" to "Attachment<AttachmentCount>".
        public enum RegistryNameIDs
        {
            AttachmentCount, Attachment, Settings, FileFormat, SenderClient,
            EmailSendSilently, LoggingEnabled, LoggingDirectory,
            EmailSender, EmailTo, EmailCc, EmailBcc, EmailSubject, EmailBody,
            LastEmailSender, LastEmailTo, LastEmailCc, LastEmailBcc, LastEmailSubject, LastEmailBody,
            SMTPServer, SMTPPort, SMTPUserName, SMTPPassword, SMTPEnableSSL
        };

        // Subkey names, indexed by RegistryBaseNameIDs.
        public enum RegistryBaseNameIDs { AppSettings };
        public static readonly string[] RegistryNames = { "AppSettings" };

        public string KeyName;
        public int AttachmentIndex = 1;

        /// <summary>
        /// Creates the key when it is missing; false when it cannot be had.
        /// </summary>
        public bool CheckKeyExists()
        {
            try
            {
                Registry.CurrentUser.CreateSubKey(KeyName).Close();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The stored value as a string, or its default when the key or the value is missing:
        /// "0" for the numbers (SMTPPort "25"), "" for the rest.
        /// </summary>
        public string GetValue(RegistryNameIDs rnID)
        {
            object oValue = null;
            if (!string.IsNullOrEmpty(KeyName))
            {
                using (RegistryKey rkKey = Registry.CurrentUser.OpenSubKey(KeyName))
                {
                    if (rkKey != null)
                        oValue = rkKey.GetValue(GetValueName(rnID));
                }
            }
            if (oValue != null)
                return oValue.ToString();

            switch (rnID)
            {
                case RegistryNameIDs.AttachmentCount:
                case RegistryNameIDs.FileFormat:
                case RegistryNameIDs.SenderClient:
                    return "0";
                case RegistryNameIDs.SMTPPort:
                    return "25";
                default:
                    return "";
            }
        }

        public void SetValue(RegistryNameIDs rnID, string sValue)
        {
            using (RegistryKey rkKey = Registry.CurrentUser.CreateSubKey(KeyName))
                rkKey.SetValue(GetValueName(rnID), sValue);
        }

        /// <summary>
        /// Deletes the key with its subkeys; a missing key is no error.
        /// </summary>
        public void DeleteKey()
        {
            Registry.CurrentUser.DeleteSubKeyTree(KeyName, false);
        }

        private string GetValueName(RegistryNameIDs rnID)
        {
            if (rnID == RegistryNameIDs.Attachment)
                return rnID.ToString() + AttachmentIndex;
            return rnID.ToString();
        }
    }
}
