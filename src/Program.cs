/*
 * Sends one mail job whose details sit in registry keys named by the first command-line argument,
 * or opens the settings window instead. Main allows only one instance through a named mutex. Init
 * picks the mode from the argument count, and ReadSettings picks MAPI or SMTP and the logging and
 * silent flags. InitMail then fills the shared static fields (attachments, folder, zip names,
 * sender, recipients, subject, body), and SendEmailWithMAPI or SendEmail reads them. An SMTP send
 * finishes asynchronously: EMailSendingCompleted clears SendingInProgress, which
 * WaitForEndOfSending polls. Afterwards the job key and the temporary zip are removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Net;
using System.Reflection;
using SevenZip;

namespace WelroMex
{
    /// <summary>
    /// All state lives in public static fields, so the order Init, ReadSettings, InitMail, then a
    /// send method is required: each step reads fields the earlier one set.
    /// </summary>
    static class Program
    {
        public const string VERSION_STR = "11.6.0.1025";
        public const string COPYYEAR = "2017";

        public static MAPI Mapi;
        public static UIModes UIMode;
        public static SenderClients SenderClient;

        /// <summary>
        /// Format codes compared with the FileFormat registry value in InitAttachments. FFR_HTML
        /// forces zipping, the HTML image codes pair each file with an image of the same base name,
        /// and the XML codes add one companion ".xml" file.
        /// </summary>
        private const int FFR_HTML = 37;
        private const int FFR_HTML_GIF = 26;
        private const int FFR_HTML_PNG = 27;
        private const int FFR_HTML_JPG = 28;
        private const int FFR_HTML_BMP = 29;
        private const int FFR_XML_GIF = 31;
        private const int FFR_XML_PNG = 32;
        private const int FFR_XML_JPG = 33;
        private const int FFR_XML_BMP = 34;
        private const int FFR_XML_PDF = 35;

        /// <summary>
        /// Folder id handed to SHGetFolderPath to find the per-user application data folder where
        /// downloaded plug-in files are saved.
        /// </summary>
        private const int CSIDL_APPDATA = 26;

        /// <summary>
        /// Filled by ReadSettings from the settings key; the flag is true only when the stored
        /// value is exactly "Yes".
        /// </summary>
        public static bool WriteLogs = false;
        public static string LoggingDir;
        public static bool SendMailSilently = false;
        /// <summary>
        /// Set to true by Main just before a silent SMTP send and cleared by EMailSendingCompleted;
        /// WaitForEndOfSending loops until it is false.
        /// </summary>
        public static bool SendingInProgress = false;
        public static bool SendingOK = false;
        /// <summary>
        /// Bare file names, each joined with FilePath when attached. In zip mode the loop adds
        /// nothing and only the archive name is added at the end.
        /// </summary>
        public static List<string> Attachments = new List<string>();
        /// <summary>
        /// Number of files to attach: the AttachmentCount registry value, or 1 in plug-in mode. Any
        /// value above 3 switches to zipping.
        /// </summary>
        public static int FileCount = 0;
        public static int FileFormat = 0;
        /// <summary>
        /// Folder of the last file processed in InitAttachments; every non-zip attachment is joined
        /// with this one folder.
        /// </summary>
        public static string FilePath;
        public static bool ZIPAttachment = false;
        /// <summary>
        /// Archive name and its full path in the system temp folder; DeleteZIPFile removes the path
        /// after sending.
        /// </summary>
        public static string ZIPFileName;
        public static string ZIPFileNameWithPath;
        /// <summary>
        /// Lists of quoted paths, one per line ending in "\r\n", shown to the user and appended to
        /// the mail body.
        /// </summary>
        public static string MissingFiles;
        public static string MissingFilesFromZIP;
        public static EMail Email;
        /// <summary>
        /// Passed to PriorityIndex by SendEmail; nothing in this class changes it from 0.
        /// </summary>
        public static int Priority = 0;
        /// <summary>
        /// Sender name and semicolon-separated recipient lists, filled by InitMail and split by
        /// AddEmailAddresses.
        /// </summary>
        public static string sSender;
        public static string sTOs;
        public static string sCCs;
        public static string sBCCs;
        public static string sSubject;
        public static string sBody;

        /// <summary>
        /// Held for the life of the process so that a later launch finds it with OpenExisting and
        /// exits.
        /// </summary>
        public static System.Threading.Mutex mtx;

        /// <summary>
        /// P/Invoke used only to get the application data folder; the caller supplies a
        /// 260-character buffer.
        /// </summary>
        [DllImport("Shell32.dll", CharSet = CharSet.Ansi)]
        private static extern uint SHGetFolderPath(int hwndOwner, int nFolder, int hToken, int dwFlags, [Out][In] StringBuilder pszPath);

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Session-local mutex name that both instance checks below use.
            string sAppId = "Local\\TiffViewerEmail{BC5E3BF6-623C-4a5e-B175-C4BE3EF0EB1B}";

            // If OpenExisting succeeds, another instance already holds the name, so this one exits
            // with code 1. The exception raised when no such mutex exists is swallowed on purpose
            // and startup continues.
            try
            {
                mtx = System.Threading.Mutex.OpenExisting(sAppId);
                mtx.Close();
                Environment.Exit(1);
            }
            catch (Exception)
            {
            }

            try
            {
                // Opening and creating are two steps, so a second instance started between them
                // gets the existing mutex here without owning it; that case also exits with code 1.
                bool bCreatedNew;
                // Requests initial ownership, so this process holds the mutex from here until it
                // exits.
                mtx = new System.Threading.Mutex(true, sAppId, out bCreatedNew);
                if (!bCreatedNew)
                    Environment.Exit(1);
            }
            catch (Exception)
            {
                Environment.Exit(1);
            }

            // When Init fails, UIMode still has its default value Access_Settings (the first enum
            // member), so RaiseFinishingEvent does signal the waiting event before exit.
            if (!Init())
            {
                RaiseFinishingEvent();
                Environment.Exit(1);
            }

            // Must follow Init, because the registry key it reads depends on UIMode.
            ReadSettings();

            if (UIMode == UIModes.Sending_Mail || UIMode == UIModes.Sending_Mail_BrowserPlugin)
            {
                if (SenderClient == SenderClients.MAPI)
                {
                    // A 64-bit mail client needs the 64-bit sender, so the same arguments are
                    // passed on and this process exits with code 0. The job key is not removed
                    // here, so the child can still read it.
                    if (IsOutlookX64Installed())
                    {
                        try
                        {
                            // Launch 64-bit e-mail sender
                            string sNewCommandLine = string.Empty;
                            // Index 0 is the executable path, so the loop starts at 1. Each
                            // argument is wrapped in quotes and joined by spaces: a and b become
                            // "a" "b".
                            string[] sArgs = Environment.GetCommandLineArgs();
                            for (int i = 1; i < sArgs.Length; i++)
                            {
                                if (sNewCommandLine != string.Empty)
                                    sNewCommandLine += " ";
                                sNewCommandLine += "\"" + sArgs[i] + "\"";
                            }
                            System.Diagnostics.Process.Start(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "WelroMex64.exe"), sNewCommandLine);
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(string.Format("{0}\n\n{1}", Properties.Resources.ErrorStarting64bitEmailSender, e.Message), Properties.Resources.AppTitle);
                        }
                        Environment.Exit(0);
                    }

                    // Besides testing MAPI, MAPIAvailable stores the MAPI instance in Mapi for
                    // SendEmailWithMAPI to reuse.
                    if (!MAPIAvailable())
                    {
                        // Falling back to SMTP changes only this run; the stored SenderClient
                        // setting is not written.
                        SenderClient = SenderClients.SMTP;
                        if (SendMailSilently)
                        {
                            Common.WriteLog("Couldn't initialize MAPI! Sending with SMTP.");

                            // In silent mode no question is asked; if no SMTP server is
                            // configured, the job key is dropped and the process exits with code
                            // 0.
                            if (!CheckSMTPSettings(true))
                            {
                                Common.WriteLog("Couldn't send with SMTP! SMTP settings needed to be set first.");
                                RemoveRegistryKey();
                                Environment.Exit(0);
                            }
                        }
                        else
                        {
                            bool bPrepared = false;
                            string sMessage = "Couldn't initialize MAPI! Do you want to send e-mail with SMTP?";
                            // Repeats until SMTP settings exist or the user answers No. After the
                            // settings window closes, the check runs with messages off, and the
                            // question is asked again in its shorter form.
                            while (!bPrepared)
                            {
                                if (MessageBox.Show(sMessage, "E-mail sending utility",
                                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                                {
                                    if (CheckSMTPSettings(true))
                                    {
                                        bPrepared = true;
                                    }
                                    else
                                    {
                                        Application.Run(new frmSettings());
                                        if (CheckSMTPSettings(false))
                                        {
                                            bPrepared = true;
                                        }
                                        else
                                        {
                                            sMessage = "Do you want to send e-mail with SMTP?";
                                        }
                                    }
                                }
                                else
                                {
                                    Common.WriteLog("E-mail has not been sent!");
                                    MessageBox.Show("E-mail has not been sent!", "E-mail sending utility",
                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    RemoveRegistryKey();
                                    Environment.Exit(0);
                                }
                            }
                        }
                    }
                }

                // Runs after the client is settled, since both send paths read the fields it
                // fills.
                InitMail();

                // SendEmailWithMAPI leaves SenderClient unchanged, so only one of these two
                // branches runs.
                if (SenderClient == SenderClients.MAPI)
                    SendEmailWithMAPI();

                if (SenderClient == SenderClients.SMTP)
                {
                    if (SendMailSilently)
                    {
                        // Set before SendEmail starts the send, so the completion handler's reset
                        // cannot be overwritten. A false return means the send never started, so
                        // there is nothing to wait for.
                        SendingInProgress = true;
                        if (SendEmail())
                            WaitForEndOfSending();
                    }
                    else
                        Application.Run(new frmSendEmail());
                }

                // Cleanup runs only after the send has finished, or after the send form has
                // closed.
                RemoveRegistryKey();
                DeleteZIPFile();
            }

            // Settings mode runs only the settings window; it does no mail work and no cleanup.
            if (UIMode == UIModes.Access_Settings)
            {
                Application.Run(new frmSettings());
            }
        }

        /// <summary>
        /// Chosen by argument count in Init; Access_Settings is the default value 0.
        /// </summary>
        public enum UIModes { Access_Settings, Sending_Mail, Sending_Mail_BrowserPlugin };
        public enum SenderClients { MAPI, SMTP };

        /// <summary>
        /// Parse command line
        /// </summary>
        private static bool Init()
        {
            // The count includes the executable path: one real argument means Sending_Mail, two
            // mean Access_Settings, three mean Sending_Mail_BrowserPlugin. In every mode argument
            // 1 is the registry key name.
            if (Environment.GetCommandLineArgs().Length == 2)
            {
                UIMode = UIModes.Sending_Mail;
            }
            else if (Environment.GetCommandLineArgs().Length == 3)
            {
                UIMode = UIModes.Access_Settings;
            }
            else if (Environment.GetCommandLineArgs().Length == 4)
            {
                UIMode = UIModes.Sending_Mail_BrowserPlugin;
            }
            else
            {
                MessageBox.Show("Bad parameters in command line: " + Environment.CommandLine, "E-mail sending utility",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            RegistryHandler rhRegistryHandler = new RegistryHandler();
            rhRegistryHandler.KeyName = Environment.GetCommandLineArgs()[1];
            // The result of CheckKeyExists is ignored here, so Init succeeds whenever the count
            // matches.
            rhRegistryHandler.CheckKeyExists();

            return true;
        }

        public static void ReadSettings()
        {
            RegistryHandler rhRegistryHandler = new RegistryHandler();
            // In Sending_Mail the job key holds the attachment count and a Settings value that
            // names another key. The settings live in that key's AppSettings subkey. In plug-in
            // mode argument 1 itself is the base of the AppSettings subkey.
            if (UIMode == UIModes.Sending_Mail)
            {
                rhRegistryHandler.KeyName = Environment.GetCommandLineArgs()[1];
                FileCount = Convert.ToInt16(rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.AttachmentCount));
                rhRegistryHandler.KeyName = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.Settings) + 
                    "\\" + RegistryHandler.RegistryNames[((int)RegistryHandler.RegistryBaseNameIDs.AppSettings)];
                // Only the values 0 and 1 change SenderClient; any other number leaves it at its
                // default, MAPI.
                if (Convert.ToInt32(rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.SenderClient)) == 0)
                    SenderClient = SenderClients.MAPI;
                if (Convert.ToInt32(rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.SenderClient)) == 1)
                    SenderClient = SenderClients.SMTP;
            }
            if (UIMode == UIModes.Sending_Mail_BrowserPlugin)
            {
                FileCount = 1;
                rhRegistryHandler.KeyName = Environment.GetCommandLineArgs()[1] 
                    + "\\" + RegistryHandler.RegistryNames[((int)RegistryHandler.RegistryBaseNameIDs.AppSettings)];
                if (Convert.ToInt32(rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.SenderClient)) == 0)
                    SenderClient = SenderClients.MAPI;
                if (Convert.ToInt32(rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.SenderClient)) == 1)
                    SenderClient = SenderClients.SMTP;
            }
            // In settings mode only the key is chosen; the three reads below then use whichever
            // key the current mode selected.
            if (UIMode == UIModes.Access_Settings)
            {
                rhRegistryHandler.KeyName = Environment.GetCommandLineArgs()[1] 
                    + "\\" + RegistryHandler.RegistryNames[((int)RegistryHandler.RegistryBaseNameIDs.AppSettings)];
            }

            SendMailSilently = (rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.EmailSendSilently) == "Yes");
            WriteLogs = (rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.LoggingEnabled) == "Yes");
            LoggingDir = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.LoggingDirectory);

            rhRegistryHandler = null;
        }

        private static void InitMail()
        {
            RegistryHandler rhRegistryHandler = new RegistryHandler();
            // The same handler is reused: attachments are read while KeyName is still the job key,
            // and only then is it switched to the settings key, so these steps cannot be swapped.
            rhRegistryHandler.KeyName = Environment.GetCommandLineArgs()[1];

            InitAttachments(rhRegistryHandler);

            if (UIMode == UIModes.Sending_Mail_BrowserPlugin)
            {
                rhRegistryHandler.KeyName = Environment.GetCommandLineArgs()[1] + "\\" +
                    RegistryHandler.RegistryNames[((int)RegistryHandler.RegistryBaseNameIDs.AppSettings)];
            }
            else
            {
                rhRegistryHandler.KeyName = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.Settings) + "\\" +
                    RegistryHandler.RegistryNames[((int)RegistryHandler.RegistryBaseNameIDs.AppSettings)];
            }

            // Silent sends use the fixed E-mail values from the settings. Interactive sends start
            // from the Last values that SendEmail saved the previous time.
            if (SendMailSilently)
            {
                sSender = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.EmailSender);
                sTOs = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.EmailTo);
                sCCs = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.EmailCc);
                sBCCs = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.EmailBcc);
                sSubject = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.EmailSubject);
                sBody = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.EmailBody);
            }
            else
            {
                sSender = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.LastEmailSender);
                sTOs = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.LastEmailTo);
                sCCs = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.LastEmailCc);
                sBCCs = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.LastEmailBcc);
                sSubject = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.LastEmailSubject);
                sBody = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.LastEmailBody);
            }
        }

        private static bool MAPIAvailable()
        {
            // Kept in the static field even when initialization fails; Main then switches to SMTP.
            Mapi = new MAPI();
            return Mapi.InitMapi();
        }

        private static void InitAttachments(RegistryHandler rhRegistryHandler)
        {
            Attachments.Clear();
            // The 7z library path must be set before the first compressor is created.
            SevenZipCompressor.SetLibraryPath(Application.StartupPath + "\\7z.dll");
            SevenZipCompressor scZipper = new SevenZipCompressor();
            scZipper.ArchiveFormat = OutArchiveFormat.Zip;

            FileFormat = Convert.ToInt16(rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.FileFormat));
            // For example, four files in any format, or one file in the HTML format, produce a
            // single zip attachment.
            ZIPAttachment = (FileFormat == FFR_HTML) || (FileCount > 3);

            string sZIPFile = "";
            string sZIPFileNameWithPath = "";
            MissingFiles = "";
            MissingFilesFromZIP = "";
            // Indexes start at 1 to match the registry attachment index. In plug-in mode FileCount
            // is 1, so the loop runs once on argument 3.
            for (int i = 1; i <= FileCount; i++)
            {
                string sRegFileName;

                if (UIMode == UIModes.Sending_Mail_BrowserPlugin)
                {
                    sRegFileName = Environment.GetCommandLineArgs()[3];
                    int iSeparator = sRegFileName.LastIndexOf("\\");
                    if (iSeparator == -1)
                        iSeparator = sRegFileName.LastIndexOf("/");
                    // The name after the last separator is kept so that a downloaded copy keeps
                    // its original file name.
                    string sOriginalFileName = sRegFileName.Substring(iSeparator + 1, sRegFileName.Length - 1 - iSeparator);
                    if (sRegFileName.Substring(0, 5) == "file:")
                    {
                        sRegFileName = sRegFileName.Substring(5, sRegFileName.Length - 5);
                        if ((sRegFileName.Substring(0, 3) == "///") || (sRegFileName.Substring(0, 3) == "\\\\\\"))
                            sRegFileName = sRegFileName.Substring(3, sRegFileName.Length - 3);

                        sRegFileName = sRegFileName.Replace("%20", " ");
                        sRegFileName = sRegFileName.Replace("%25", "%");
                        sRegFileName = sRegFileName.Replace("%5E", "^");
                        sRegFileName = sRegFileName.Replace("%60", "`");
                        sRegFileName = sRegFileName.Replace("%7B", "{");
                        sRegFileName = sRegFileName.Replace("%7D", "}");
                    }
                    // URLs are downloaded into the application data folder, and that local copy is
                    // attached. SaveFileFromURL returns false only when the request cannot be
                    // created.
                    if (sRegFileName.Substring(0, 4) == "http")
                    {
                        StringBuilder path = new StringBuilder(260);
                        // A result of 1 or E_FAIL is treated as failure and aborts attachment
                        // setup, leaving Attachments empty.
                        long r = SHGetFolderPath(0, CSIDL_APPDATA, 0, 0, path);
                        if (r == 1 || r == 0x80004005)
                        {
                            MessageBox.Show("Cannot read user app data directory", "Error");
                            return;
                        }
                        string localFileName = path.ToString() + "\\" + sOriginalFileName;
                        if (SaveFileFromURL(sRegFileName, localFileName, 60))
                            sRegFileName = localFileName;
                        else
                        {
                            int iColon = sRegFileName.IndexOf(":");
                            if (iColon > 0)
                                sRegFileName = sRegFileName.Substring(iColon + 1, sRegFileName.Length - 1 - iColon);
                        }
                    }
                }
                else
                {
                    rhRegistryHandler.AttachmentIndex = i;
                    sRegFileName = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.Attachment);
                }

                // The path is split at the last backslash, or at the last slash if there is none.
                // "C:\out\Doc_000001.gif" gives FilePath "C:\out", name "Doc_000001.gif" and base
                // "Doc_000001"; removing four characters assumes a three-letter extension.
                int iPos = sRegFileName.LastIndexOf("\\");
                if (iPos == -1)
                    iPos = sRegFileName.LastIndexOf("/");
                FilePath = sRegFileName.Substring(0, iPos);
                string sFileName = sRegFileName.Substring(iPos + 1, sRegFileName.Length - (iPos + 1));
                string sFileNameWithoutExtension = sFileName.Substring(0, sFileName.Length - 4);

                if (ZIPAttachment)
                {
                    // The zip name comes from the page-numbered file name. With several files,
                    // "Doc_000001(2)" has "(" at 10, keeps the first 3 characters, and gives "Doc
                    // (2).zip". Without parentheses, the last 6 characters are removed:
                    // "Report000001" gives "Report.zip".
                    if (sFileNameWithoutExtension.LastIndexOf(")") == (sFileNameWithoutExtension.Length - 1))
                    {
                        if (FileCount == 1)
                            sZIPFile = sFileNameWithoutExtension + ".zip";
                        else
                        {
                            iPos = sFileNameWithoutExtension.LastIndexOf("(");
                            sZIPFile = sFileNameWithoutExtension.Substring(0, iPos - 7) + " " +
                                       sFileNameWithoutExtension.Substring(iPos, sFileNameWithoutExtension.Length - iPos) + ".zip";
                        }
                    }
                    else
                    {
                        if (FileCount == 1)
                            sZIPFile = sFileNameWithoutExtension + ".zip";
                        else
                            sZIPFile = sFileNameWithoutExtension.Substring(0, sFileNameWithoutExtension.Length - 6) + ".zip";
                    }
                    // Recomputed for each file, so files go into the same archive only when their
                    // names reduce to the same zip name; the last file's value is the one that
                    // gets attached.
                    sZIPFileNameWithPath = Path.GetTempPath() + sZIPFile;

                    if (scZipper == null)
                    {
                        scZipper = new SevenZipCompressor();
                        scZipper.ArchiveFormat = OutArchiveFormat.Zip;
                    }

                    // The first call creates the archive in the default Create mode, then the mode
                    // switches to Append so later calls add to it instead of replacing it. A
                    // missing file is only recorded and not zipped.
                    if (Common.CheckFileExists(sRegFileName))
                    {
                        scZipper.CompressFiles(sZIPFileNameWithPath, sRegFileName);
                        scZipper.CompressionMode = CompressionMode.Append;
                    }
                    else
                    {
                        Common.WriteLog("File not found for zipping: '" + sRegFileName + "'");
                        MissingFilesFromZIP += string.Format("'{0}'\r\n", sRegFileName);
                    }

                    // HTML output brings its stylesheet, its "_items" folder and its web fonts
                    // with it, all taken from the same folder as the page.
                    if (FileFormat == FFR_HTML)
                    { // Check additional files for HTML format, only for ZIP containing
                        string sHTM = sFileNameWithoutExtension + ".htm";
                        string sCSS = sFileNameWithoutExtension + ".css";
                        string sItems = sFileNameWithoutExtension + "_items";

                        if (Common.CheckFileExists(FilePath + "\\" + sCSS))
                            scZipper.CompressFiles(sZIPFileNameWithPath, (FilePath + "\\" + sCSS));

                        if (Common.CheckFolderIsNotEmpty(FilePath + "\\" + sItems))
                        {
                            // Keeping the directory root stores the files under the folder's name
                            // inside the archive; the flag is reset so that later single-file
                            // additions are not affected.
                            scZipper.PreserveDirectoryRoot = true;
                            scZipper.CompressDirectory(FilePath + "\\" + sItems, sZIPFileNameWithPath);
                            scZipper.PreserveDirectoryRoot = false;
                        }

                        if (Common.CheckFileExists(FilePath + "\\" + sHTM))
                        {
                            // Each font name found in the page or the stylesheet is tried with
                            // both the .ttf and the .eot extension, and only files that exist are
                            // added.
                            string[] sFontFiles = GetFontFiles(FilePath + "\\" + sHTM);
                            foreach (string file in sFontFiles)
                            {
                                if (Common.CheckFileExists(FilePath + "\\" + file + ".ttf"))
                                    scZipper.CompressFiles(sZIPFileNameWithPath, (FilePath + "\\" + file + ".ttf"));
                                if (Common.CheckFileExists(FilePath + "\\" + file + ".eot"))
                                    scZipper.CompressFiles(sZIPFileNameWithPath, (FilePath + "\\" + file + ".eot"));
                            }
                        }

                        if (Common.CheckFileExists(FilePath + "\\" + sCSS))
                        {
                            string[] sFontFiles = GetFontFiles(FilePath + "\\" + sCSS);
                            foreach (string file in sFontFiles)
                            {
                                if (Common.CheckFileExists(FilePath + "\\" + file + ".ttf"))
                                    scZipper.CompressFiles(sZIPFileNameWithPath, (FilePath + "\\" + file + ".ttf"));
                                if (Common.CheckFileExists(FilePath + "\\" + file + ".eot"))
                                    scZipper.CompressFiles(sZIPFileNameWithPath, (FilePath + "\\" + file + ".eot"));
                            }
                        }
                    }
                }
                else
                {
                    if ((FileFormat == FFR_XML_GIF) || (FileFormat == FFR_XML_PNG) ||
                        (FileFormat == FFR_XML_JPG) || (FileFormat == FFR_XML_BMP) ||
                        (FileFormat == FFR_XML_PDF))
                    {
                        if (i == 1)
                        {
                            // For XML formats the companion ".xml" is derived from the first file
                            // only: the last 11 characters of its name are replaced, so
                            // "Doc_000001.gif" becomes "Doc.xml". It is added once per mail,
                            // before the first page.
                            string sInfoFile = sFileName.Substring(0, sFileName.Length - 11) + ".xml";
                            if (sInfoFile != "")
                            {
                                if (Common.CheckFileExists(FilePath + "\\" + sInfoFile))
                                    Attachments.Add(sInfoFile);
                                else
                                    MissingFiles += string.Format("'{0}'\r\n", FilePath + "\\" + sInfoFile);
                            }
                        }
                    }

                    // The file is listed even when missing; SendEmail then fails to add it and
                    // reports it in the mail body.
                    Attachments.Add(sFileName);
                    if (!Common.CheckFileExists(sRegFileName))
                        MissingFiles += string.Format("'{0}'\r\n", sRegFileName);

                    // HTML image formats attach an image with the same base name: base "Doc" with
                    // the PNG code gives "Doc.png", taken from FilePath.
                    string sImageFile = "";
                    if (FileFormat == FFR_HTML_GIF)
                        sImageFile = sFileNameWithoutExtension + ".gif";

                    if (FileFormat == FFR_HTML_PNG)
                        sImageFile = sFileNameWithoutExtension + ".png";

                    if (FileFormat == FFR_HTML_JPG)
                        sImageFile = sFileNameWithoutExtension + ".jpg";

                    if (FileFormat == FFR_HTML_BMP)
                        sImageFile = sFileNameWithoutExtension + ".bmp";

                    if (sImageFile != "")
                    {
                        if (Common.CheckFileExists(FilePath + "\\" + sImageFile))
                            Attachments.Add(sImageFile);
                        else
                            MissingFiles += string.Format("'{0}'\r\n", FilePath + "\\" + sImageFile);
                    }
                }
            }
            // The missing-file box depends on the mode: in zip mode it lists only files that could
            // not be zipped, otherwise only files that could not be attached.
            if (ZIPAttachment)
            {
                ZIPFileName = sZIPFile;
                ZIPFileNameWithPath = sZIPFileNameWithPath;
                Attachments.Add(sZIPFile);
                if (MissingFilesFromZIP != "")
                    MessageBox.Show("Files not found for zipping:\r\n" + MissingFilesFromZIP, "E-mail sending utility",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                if (MissingFiles != "")
                    MessageBox.Show("Files not found for attaching:\r\n" + MissingFiles, "E-mail sending utility",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            scZipper = null;
        }

        public static bool SendEmail()
        {
            // Any invalid address list stops the send before any settings are read or any mail
            // object is built.
            if (!Common.ValidateEmailAddresses(sTOs, true, false))
                return false;
            if (!Common.ValidateEmailAddresses(sCCs, false, false))
                return false;
            if (!Common.ValidateEmailAddresses(sBCCs, false, false))
                return false;

            if (!CheckSMTPSettings(true))
                return false;

            RegistryHandler rhRegistryHandler = new RegistryHandler();
            // Picks the settings key the same way as ReadSettings and CheckSMTPSettings.
            if (UIMode == UIModes.Sending_Mail)
            {
                rhRegistryHandler.KeyName = Environment.GetCommandLineArgs()[1];
                rhRegistryHandler.KeyName = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.Settings) + "\\" +
                    RegistryHandler.RegistryNames[((int)RegistryHandler.RegistryBaseNameIDs.AppSettings)];
            }
            if (UIMode == UIModes.Sending_Mail_BrowserPlugin)
            {
                rhRegistryHandler.KeyName = Environment.GetCommandLineArgs()[1] + "\\" +
                    RegistryHandler.RegistryNames[((int)RegistryHandler.RegistryBaseNameIDs.AppSettings)];
            }

            Email = new EMail();
            // The handler is attached before SendMail, so completion always goes through
            // EMailSendingCompleted.
            Email.EMailSent += new DelegateEMailSent(EMailSendingCompleted);
            Email.SMTPServer = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.SMTPServer);
            Email.SMTPPort = Convert.ToInt32(rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.SMTPPort));
            Email.SMTPUserName = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.SMTPUserName);
            // The stored password is passed through ShuffleChars and then HexToString, in that
            // order, before it is used.
            string sSMTPPassword = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.SMTPPassword);
            sSMTPPassword = Common.ShuffleChars(sSMTPPassword);
            Email.SMTPPassword = Common.HexToString(sSMTPPassword);
            Email.SMTPEnableSSL = (rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.SMTPEnableSSL) == "Yes");
            // The SMTP login is used as the sender address; sSender supplies only the display
            // name.
            Email.FromAddress = Email.SMTPUserName;
            Email.FromName = sSender;
            Email.PriorityIndex = Priority;
            AddEmailAddresses(ref Email, 0, sTOs);
            AddEmailAddresses(ref Email, 1, sCCs);
            AddEmailAddresses(ref Email, 2, sBCCs);

            string sMissingFiles = "";
            // Zip mode attaches only the archive and reports files missing from it. Otherwise each
            // name is joined with FilePath, and every file that cannot be added is listed by name
            // and logged.
            if (ZIPAttachment)
            {
                if ((ZIPFileNameWithPath != "") && (!Email.AddAttachment(ZIPFileNameWithPath)))
                    Common.WriteLog(Email.LastError);

                sMissingFiles = MissingFilesFromZIP;
            }
            else
            {
                foreach (string sFile in Attachments)
                {
                    string sFileWithPath = FilePath + "\\" + sFile;
                    if ((sFile != "") && (!Email.AddAttachment(sFileWithPath)))
                    {
                        sMissingFiles += string.Format("'{0}'\r\n", sFile);
                        Common.WriteLog(Email.LastError);
                    }
                }
            }
            // With one missing file "'a.gif'\r\n", the body gets three blank lines, a line of 30
            // asterisks, "Missing files from attachment:", the list, and then 30 more asterisks.
            if (sMissingFiles != "")
                sMissingFiles = string.Format("\r\n\r\n\r\n{0}\r\nMissing files from attachment:\r\n{1}{2}", "******************************",
                    sMissingFiles, "******************************");

            Email.Subject = sSubject;
            Email.Body = sBody + sMissingFiles;

            // Saves the values shown to the user for the next interactive run; the body is stored
            // without the missing-file banner.
            if (!SendMailSilently)
            {
                rhRegistryHandler.SetValue(RegistryHandler.RegistryNameIDs.LastEmailSender, sSender);
                rhRegistryHandler.SetValue(RegistryHandler.RegistryNameIDs.LastEmailTo, sTOs);
                rhRegistryHandler.SetValue(RegistryHandler.RegistryNameIDs.LastEmailCc, sCCs);
                rhRegistryHandler.SetValue(RegistryHandler.RegistryNameIDs.LastEmailBcc, sBCCs);
                rhRegistryHandler.SetValue(RegistryHandler.RegistryNameIDs.LastEmailSubject, sSubject);
                rhRegistryHandler.SetValue(RegistryHandler.RegistryNameIDs.LastEmailBody, sBody);
            }

            rhRegistryHandler = null;

            // A false return means the send did not start, and Main then skips the wait. On
            // success the final result arrives later through EMailSendingCompleted.
            if (!Email.SendMail())
            {
                string sMessage = string.Format("E-mail sending error: '{0}'", Email.LastError);
                Common.WriteLog(string.Format("E-mail sending error: '{0}' while sending: {1}", Email.LastError, GetAttachmentString()));

                if (!SendMailSilently)
                    MessageBox.Show(sMessage, "E-mail sending utility",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Only a non-empty SMTP server counts as "configured"; no other setting is checked. The
        /// message is shown only when it is asked for and the run is not silent.
        /// </summary>
        public static bool CheckSMTPSettings(bool bShowMessage)
        {
            RegistryHandler rhRegistryHandler = new RegistryHandler();
            if (UIMode == UIModes.Sending_Mail)
            {
                rhRegistryHandler.KeyName = Environment.GetCommandLineArgs()[1];
                rhRegistryHandler.KeyName = rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.Settings) + "\\" +
                    RegistryHandler.RegistryNames[((int)RegistryHandler.RegistryBaseNameIDs.AppSettings)];
            }
            if (UIMode == UIModes.Sending_Mail_BrowserPlugin)
            {
                rhRegistryHandler.KeyName = Environment.GetCommandLineArgs()[1] + "\\" +
                    RegistryHandler.RegistryNames[((int)RegistryHandler.RegistryBaseNameIDs.AppSettings)];
            }

            if (rhRegistryHandler.GetValue(RegistryHandler.RegistryNameIDs.SMTPServer) == "")
            {
                if (!SendMailSilently && bShowMessage)
                    MessageBox.Show("Please set SMTP settings first!", "E-mail sending utility",
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                rhRegistryHandler = null;
                return false;
            }
            rhRegistryHandler = null;

            return true;
        }

        public static void EMailSendingCompleted(object sender, EMailSendingEventArgs e)
        {
            string sAttachments = GetAttachmentString();
            string sLogMessage, sMessageBox;

            // Cancellation is checked first; success means no error and no cancellation.
            bool cancelled = e.GetEventArgs.Cancelled;
            SendingOK = ((e.GetEventArgs.Error == null) && (!cancelled));
            if (cancelled)
            {
                sLogMessage = "E-mail sending cancelled.";
                sMessageBox = sLogMessage;
            }
            else if (SendingOK)
            {
                if (sAttachments == "")
                {
                    sLogMessage = string.Format("E-mail has been sent to '{0}' with no attachment.", sTOs);
                    sMessageBox = sLogMessage;
                }
                else
                {
                    sLogMessage = string.Format("E-mail has been sent to '{0}'.", sTOs);
                    sMessageBox = string.Format("{0} with attachment: {1}", sLogMessage, sAttachments);
                }
            }
            else
            {
                string sError = e.GetEventArgs.Error.Message;
                // Text from "The server response was:" onward is cut off, unless it starts the
                // message (k of 0 leaves it whole).
                int k = sError.IndexOf("The server response was:");
                if (k > 0)
                    sError = sError.Substring(0, k);
                sLogMessage = string.Format("E-mail sending error to '{0}': '{1}'", sTOs, sError);
                sMessageBox = string.Format("{0} while sending: '{1}'", sLogMessage, sAttachments);
            }
            // The log gets the longer text with the attachment list; the box below shows only the
            // short text.
            Common.WriteLog(sMessageBox);

            if (!SendMailSilently)
            {
                MessageBox.Show(sLogMessage, "E-mail sending utility",
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            // Cleared last, so WaitForEndOfSending returns only after logging and after any
            // message box has been closed.
            SendingInProgress = false;
        }

        public static void WaitForEndOfSending()
        {
            // Polls while pumping the message queue, so the completion event can be handled; the
            // do-while pumps at least once even if sending has already ended.
            do
            {
                Application.DoEvents();
            } while (SendingInProgress == true);
        }

        public static string GetAttachmentString()
        {
            string sAttachments = "";

            // Lists only files that still exist: the zip name on its own, or "'a.gif', 'b.gif'"
            // once the final ", " is removed.
            if (ZIPAttachment)
            {
                if ((ZIPFileNameWithPath != "") && (Common.CheckFileExists(ZIPFileNameWithPath)))
                    sAttachments += "'" + ZIPFileName + "'";
            }
            else
            {
                foreach (string sFile in Attachments)
                {
                    if ((sFile != "") && (Common.CheckFileExists(FilePath + "\\" + sFile)))
                        sAttachments += "'" + sFile + "', ";
                }
                if (sAttachments != "")
                    sAttachments = sAttachments.Substring(0, sAttachments.Length - 2);
            }

            return sAttachments;
        }

        /// <summary>
        /// Returns null when the file is missing, otherwise the distinct web-font names found, in
        /// file order.
        /// </summary>
        public static string[] GetFontFiles(string sFileName)
        {
            if (!Common.CheckFileExists(sFileName))
                return null;
            ArrayList aFontNames = new ArrayList();

            StreamReader srFile = new StreamReader(sFileName, true);
            string sText;
            // Each matching line is assumed to end two characters after the name. "  font-family:
            // \"Webfont3\";" (26 characters, match at 2) starts at 16 and takes 8 characters,
            // giving Webfont3.
            while ((sText = srFile.ReadLine()) != null)
                if (sText.IndexOf("font-family: \"Webfont") != -1)
                {
                    int iFontFamily = sText.IndexOf("font-family: \"Webfont");
                    string sFont = sText.Substring(iFontFamily + 14, (sText.Length - (iFontFamily + 14 + 2)));
                    if (!(aFontNames.Contains(sFont)))
                        aFontNames.Add(sFont);
                }
            srFile.Close();

            return (string[])(aFontNames.ToArray(typeof(string)));
        }

        /// <summary>
        /// Deletes the job key named by argument 1; it is called once the job is finished or
        /// abandoned.
        /// </summary>
        public static void RemoveRegistryKey()
        {
            RegistryHandler rhRegistryHandler = new RegistryHandler();
            rhRegistryHandler.KeyName = Environment.GetCommandLineArgs()[1];
            rhRegistryHandler.DeleteKey();
        }

        public static void DeleteZIPFile()
        {
            Common.DeleteFile(ZIPFileNameWithPath);
        }

        public static void SendEmailWithMAPI()
        {
            // Main normally leaves an instance here from MAPIAvailable; a new one is created only
            // if the field is null.
            if (Program.Mapi == null)
                Program.Mapi = new MAPI();

            AddEmailAddresses(ref Program.Mapi, 0, sTOs);
            AddEmailAddresses(ref Program.Mapi, 1, sCCs);
            AddEmailAddresses(ref Program.Mapi, 2, sBCCs);

            string sMissingFiles = "";
            // Only zip mode fills the missing-file banner on this path; when files are attached
            // one by one, add failures are not collected.
            if (ZIPAttachment)
            {
                if (ZIPFileNameWithPath != "")
                    Program.Mapi.AddAttachment(ZIPFileNameWithPath);

                sMissingFiles = MissingFilesFromZIP;
            }
            else
            {
                foreach (string sAtt in Attachments)
                {
                    string sFileWithPath = FilePath + "\\" + sAtt;
                    if (sAtt != "")
                        Program.Mapi.AddAttachment(sFileWithPath);
                }
            }
            if (sMissingFiles != "")
                sMissingFiles = string.Format("\r\n\r\n\r\n{0}\r\nMissing files from attachment:\r\n{1}{2}", "******************************",
                    sMissingFiles, "******************************");

            int iResult;
            // Silent runs send directly, otherwise the client's compose window is shown. A result
            // of 0 counts as success, and the outcome is only logged, never shown in a box.
            if (SendMailSilently)
                iResult = Program.Mapi.SendMailDirect(sSubject, sBody + sMissingFiles);
            else
                iResult = Program.Mapi.SendMailPopup(sSubject, sBody + sMissingFiles);

            string sAttachments = GetAttachmentString();

            string sLogMessage, sMessageBox;
            if (iResult == 0)
            {
                if (sAttachments == "")
                {
                    sLogMessage = string.Format("E-mail has been sent with default e-mail client to '{0}' with no attachment.", sTOs);
                    sMessageBox = sLogMessage;
                }
                else
                {
                    sLogMessage = string.Format("E-mail has been sent with default e-mail client to '{0}'", sTOs);
                    sMessageBox = string.Format("{0} with attachment: {1}", sLogMessage, sAttachments);
                }
            }
            else
            {
                sLogMessage = string.Format("E-mail sending error with default e-mail client to '{0}': '{1}'", sTOs, Program.Mapi.GetLastError());
                sMessageBox = string.Format("{0} while sending: '{1}'", sLogMessage, sAttachments);
            }
            Common.WriteLog(sMessageBox);

            // MAPI is shut down and the field cleared after every send, whatever the result.
            Program.Mapi.TermMapi();
            Program.Mapi = null;
        }

        // 0 To, 1 CC, 2 BCC
        public static void AddEmailAddresses(ref MAPI mMapi, int iType, string sEmailsString)
        {
            // "a@x; ;b@y" splits into three parts; the blank one is skipped, so AddTo runs twice
            // with the trimmed addresses. An iType other than 0, 1 or 2 adds nothing.
            string[] sSeparators = {";"};
            string[] sAddresses = sEmailsString.Split(sSeparators, StringSplitOptions.None);
            for (int i = 0; i < sAddresses.Length; i++)
            {
                if (sAddresses[i].Trim().Length != 0)
                {
                    if (iType == 0)
                        mMapi.AddTo(sAddresses[i].Trim());
                    if (iType == 1)
                        mMapi.AddCc(sAddresses[i].Trim());
                    if (iType == 2)
                        mMapi.AddBcc(sAddresses[i].Trim());
                }
            }
        }

        // 0 To, 1 CC, 2 BCC
        public static void AddEmailAddresses(ref EMail eEmail, int iType, string sEmailsString)
        {
            // Same splitting and trimming as the MAPI overload, applied to the SMTP message.
            string[] sSeparators = { ";" };
            string[] sAddresses = sEmailsString.Split(sSeparators, StringSplitOptions.None);
            for (int i = 0; i < sAddresses.Length; i++)
            {
                if (sAddresses[i].Trim().Length != 0)
                {
                    if (iType == 0)
                        eEmail.AddTo(sAddresses[i].Trim());
                    if (iType == 1)
                        eEmail.AddCc(sAddresses[i].Trim());
                    if (iType == 2)
                        eEmail.AddBcc(sAddresses[i].Trim());
                }
            }
        }

        /// <summary>
        /// Only settings mode signals the global finish event; if no process created the event,
        /// OpenExisting throws and the error is ignored.
        /// </summary>
        public static void RaiseFinishingEvent()
        {
            if (UIMode == UIModes.Access_Settings)
            {
                try
                {
                    System.Threading.EventWaitHandle myEvent = System.Threading.EventWaitHandle.OpenExisting(@"Global\PrinterManagerEmailSenderFinish");
                    myEvent.Set();
                    myEvent.Close();
                }
                catch
                {
                }
            }
        }

        public static bool SaveFileFromURL(string url, string destinationFileName, int timeoutInSeconds)
        {
            HttpWebRequest req;
            try
            {
                // A URL that cannot form a request returns false, which is the only way this
                // method returns false.
                req = (HttpWebRequest)HttpWebRequest.Create(url);
            }
            catch
            {
                return false;
            }
            // The timeout is in milliseconds: 60 seconds gives 60000.
            req.Timeout = timeoutInSeconds * 1000;
            try
            {
                // Any failure while downloading shows a message, removes the job key and ends the
                // process with code 0 instead of returning.
                HttpWebResponse resp = (HttpWebResponse)req.GetResponse();
                if (resp.StatusCode == HttpStatusCode.OK)
                {
                    using (Stream stream = resp.GetResponseStream())
                    {
                        // Create truncates an older file of the same name.
                        using (FileStream fileStream = new FileStream
                                                       (destinationFileName, FileMode.Create, FileAccess.Write))
                        {
                            // The response is copied in 4096-byte chunks until Read returns 0.
                            byte[] b = new byte[4096];

                            int nReadDataLength;
                            while ((nReadDataLength = stream.Read(b, 0, b.Length)) > 0)
                            {
                                fileStream.Write(b, 0, nReadDataLength);
                            }
                        }
                    }
                }
                resp.Close();
            }
            catch (Exception e)
            {
                MessageBox.Show(string.Format(Properties.Resources.ErrorSaveFileFromUrl, url, e.Message),
                    Properties.Resources.AppTitle);
                RemoveRegistryKey();
                Environment.Exit(0);
            }

            return true;
        }

        private static bool IsOutlookX64Installed()
        {
            try
            {
                // HKEY_CURRENT_USER\Software\Clients\Mail default value should be 'Microsoft Outlook'
                object o = Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Clients\\Mail", "", null);
                // if it's not found, check HKEY_LOCAL_MACHINE
                if (o == null)
                    o = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\Software\\Clients\\Mail", "", null);

                // Only a default mail client registered under exactly the expected name leads on
                // to the bitness check.
                if ((o == null) || ((string)o != "Microsoft Outlook"))
                    return false;

                // HKEY_LOCAL_MACHINE\Software\Microsoft\Office\<version>\Outlook 'Bitness' value should be x64
                for (int i = 99; i >= 14; i--)
                {
                    // Version keys are searched from 99.0 down to 14.0; the first key with a
                    // Bitness value decides, and only "x64" returns true.
                    o = Microsoft.Win32.Registry.GetValue(string.Format("HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Office\\{0}.0\\Outlook", i), "Bitness", null);
                    if (o != null)
                        break;
                }
                if ((o != null) && ((string)o == "x64"))
                    return true;
            }
            catch (Exception e)
            {
                // A registry error is shown and treated as "not 64-bit", so the 32-bit MAPI path
                // continues.
                MessageBox.Show(string.Format("{0}\n\n{1}", Properties.Resources.ErrorDetecting64bitOutlook, e.Message), Properties.Resources.AppTitle);
            }

            return false;
        }
    }
}
