/*
 * Static helpers shared by the program: a log writer gated by Program.WriteLogs, file and folder
 * checks, validation of ";" separated address lists, and two reversible text transforms
 * (neighbouring character swap and UTF-8 hex). Failures in logging and deleting are swallowed. A
 * rejected address list is written to the log and can also be shown in a message box.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Text;
using System.Windows.Forms;

namespace WelroMex
{
    static class Common
    {
        /// <summary>
        /// Joined with Program.LoggingDir on each write, so a change to the logging folder takes
        /// effect on the next line.
        /// </summary>
        public const string LOG_FILE_NAME = "WelroMex.log";

        /// <summary>
        /// Appends a dated line to the log file in the logging folder when logging is on; a log
        /// that cannot be written is skipped.
        /// </summary>
        public static void WriteLog(string sText)
        {
            if (!Program.WriteLogs)
                return;
            try
            {
                // Each call opens, appends and closes the file. A missing folder or a locked file
                // throws here, and the empty catch drops that line.
                File.AppendAllText(Path.Combine(Program.LoggingDir, LOG_FILE_NAME),
                    DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + sText + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        public static bool CheckFileExists(string sFileName)
        {
            return File.Exists(sFileName);
        }

        public static bool CheckFolderIsNotEmpty(string sFolder)
        {
            // Directory.Exists is checked first, so a missing folder gives false instead of an
            // exception from GetFileSystemEntries.
            return Directory.Exists(sFolder) && Directory.GetFileSystemEntries(sFolder).Length > 0;
        }

        public static void DeleteFile(string sFileName)
        {
            try
            {
                // A file that cannot be deleted, for example because it is still open, is left in
                // place without any error.
                if (File.Exists(sFileName))
                    File.Delete(sFileName);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Checks a ";" separated address list: every non-blank entry must be an address; an
        /// empty list fails only when bMustHaveOne is set.
        /// </summary>
        public static bool ValidateEmailAddresses(string sEmailsString, bool bMustHaveOne, bool bShowMessage)
        {
            string sError = null;
            int iCount = 0;
            foreach (string sAddress in sEmailsString.Split(';'))
            {
                if (sAddress.Trim().Length == 0)
                    continue;
                iCount++;
                try
                {
                    new MailAddress(sAddress.Trim());
                }
                catch (FormatException)
                {
                    sError = string.Format("Invalid e-mail address: '{0}'", sAddress.Trim());
                    // Only the first invalid address is reported.
                    break;
                }
            }
            // An invalid address takes precedence over the empty-list message, which can only
            // appear when nothing failed.
            if (sError == null && bMustHaveOne && iCount == 0)
                sError = "Please enter at least one recipient e-mail address!";
            if (sError == null)
                return true;

            // The error is logged even when bShowMessage is false.
            WriteLog(sError);
            if (bShowMessage)
                MessageBox.Show(sError, "E-mail sending utility", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return false;
        }

        /// <summary>
        /// Swaps each pair of neighbouring characters, so applied twice it gives the text back.
        /// </summary>
        public static string ShuffleChars(string sText)
        {
            char[] cChars = sText.ToCharArray();
            // The loop stops at the last full pair, so an odd final character stays in place:
            // "abcde" becomes "badce".
            for (int i = 0; i + 1 < cChars.Length; i += 2)
            {
                char c = cChars[i];
                cChars[i] = cChars[i + 1];
                cChars[i + 1] = c;
            }
            return new string(cChars);
        }

        public static string StringToHex(string sText)
        {
            StringBuilder sbHex = new StringBuilder();
            // Each UTF-8 byte becomes two upper-case hex digits, so "é" (bytes C3 A9) gives
            // "C3A9".
            foreach (byte b in Encoding.UTF8.GetBytes(sText))
                sbHex.Append(b.ToString("X2"));
            return sbHex.ToString();
        }

        public static string HexToString(string sHex)
        {
            // Integer division drops a trailing odd character: "41A" yields one byte, giving "A".
            // A pair that is not hex makes Convert.ToByte throw FormatException.
            byte[] bBytes = new byte[sHex.Length / 2];
            for (int i = 0; i < bBytes.Length; i++)
                bBytes[i] = Convert.ToByte(sHex.Substring(i * 2, 2), 16);
            return Encoding.UTF8.GetString(bBytes);
        }
    }
}
