/*
 * Runs WelroMex.exe end to end through Harness. Each test writes settings and job keys into the
 * registry, starts the program and answers any windows it shows with xdotool. It then checks the
 * result in the shared maildir, a MAPI outbox folder, the registry and the log. Settings supplies
 * a silent SMTP setup, and each test overrides only the values it needs. The tests run one at a
 * time, which matters because they share HKEY_CURRENT_USER, the maildir and the default mail
 * client entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Xunit;
using static WelroMex.Tests.Harness;

namespace WelroMex.Tests
{
    public class JobTests
    {
        /// <summary>
        /// Title of the program's message boxes, which several jobs raise and the tests dismiss
        /// with Return.
        /// </summary>
        private const string MESSAGE_BOX = "E-mail sending utility";
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own temporary folder
        /// for its files and the log.
        /// </summary>
        private readonly string sFolder = NewFolder();

        /// <summary>
        /// A unique subject lets FindMail pick this test's message out of the maildir that all
        /// tests share.
        /// </summary>
        private string Subject()
        {
            return "Test " + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Returns an empty string before the program has logged anything, so Contains checks fail
        /// as assertions rather than with a missing-file exception.
        /// </summary>
        private string Log()
        {
            string sLog = Path.Combine(sFolder, "WelroMex.log");
            return File.Exists(sLog) ? File.ReadAllText(sLog) : "";
        }

        [Fact]
        public void SettingsWindowShowsSavesAndCancels()
        {
            // The password is given in its stored form, so the round trip through the window can
            // be compared on the raw text.
            string sKey = Settings(sFolder, "Settings", "SMTPServer", "old.example.com", "SMTPPassword", "373336275647");
            string sAppSettings = sKey + @"\AppSettings";

            // A settings key followed by one more argument opens the settings window, the mode in
            // which frmSettings takes args[1] as the settings key itself.
            var pSettings = Start(null, sKey, "x");
            // Tabbing into a WinForms text box selects its text, so the typed name replaces
            // old.example.com before Return saves.
            Drive("E-mail settings", "key Tab", "type new.example.com", "key Return");
            Assert.Equal(0, WaitForExit(pSettings));
            Assert.Equal("new.example.com", ReadValue(sAppSettings, "SMTPServer"));
            // The password is shown decoded and saved again in the same stored form.
            Assert.Equal("373336275647", ReadValue(sAppSettings, "SMTPPassword"));
            Assert.Equal("1", ReadValue(sAppSettings, "SenderClient"));
            Assert.Equal("Yes", ReadValue(sAppSettings, "EmailSendSilently"));
            Assert.Equal(sFolder, ReadValue(sAppSettings, "LoggingDirectory"));

            pSettings = Start(null, sKey, "x");
            Drive("E-mail settings", "key Tab", "type other.example.com", "key Escape");
            Assert.Equal(0, WaitForExit(pSettings));
            Assert.Equal("new.example.com", ReadValue(sAppSettings, "SMTPServer"));
        }

        [Fact]
        public void InteractiveSmtpJobSendsWhatTheWindowShowsAndRemembersIt()
        {
            string sSubject = Subject();
            // EmailSubject is empty while LastEmailTo and LastEmailSubject are set; the window is
            // expected to start from the Last values, so the subject sent is the unique one.
            string sSettings = Settings(sFolder, "", "EmailSendSilently", "No",
                "LastEmailTo", "last@example.com", "LastEmailSubject", sSubject);
            string sJob = Job(sSettings, 1, WriteFile(sFolder, "Report_000001.gif", "page 1"),
                WriteFile(sFolder, "Report_000002.gif", "page 2"));

            var pJob = Start(null, sJob);
            Drive("Send e-mail", "type new@example.com", "key Return");
            Drive(MESSAGE_BOX, "key Return");
            Assert.Equal(0, WaitForExit(pJob));

            Mail mMail = FindMail(sSubject);
            Assert.Contains("\nTo: new@example.com\n", mMail.Text);
            Assert.Equal(new[] { "Report_000001.gif", "Report_000002.gif" }, mMail.Attachments.Keys.ToArray());
            // The typed address is remembered as LastEmailTo, and the job key is deleted once the
            // job has been handled.
            Assert.Equal("new@example.com", ReadValue(sSettings + @"\AppSettings", "LastEmailTo"));
            Assert.False(KeyExists(sJob));
        }

        [Fact]
        public void SilentSmtpJobSendsToFixedRecipientsAndLogs()
        {
            string sSubject = Subject();
            string sJob = Job(Settings(sFolder, sSubject, "EmailCc", "cc@example.com"), 1,
                WriteFile(sFolder, "Report_000001.gif", "page 1"), WriteFile(sFolder, "Report_000002.gif", "page 2"));

            Assert.Equal(0, Run(sJob));

            Mail mMail = FindMail(sSubject);
            Assert.Contains("\nTo: boss@example.com\n", mMail.Text);
            Assert.Contains("\nCc: cc@example.com\n", mMail.Text);
            Assert.Equal("page 2", Encoding.ASCII.GetString(mMail.Attachments["Report_000002.gif"]));
            // The log line is matched word for word, punctuation included, so any change to its
            // wording breaks this check.
            Assert.Contains("E-mail has been sent to 'boss@example.com'. with attachment: 'Report_000001.gif', 'Report_000002.gif'", Log());
            Assert.False(KeyExists(sJob));
        }

        [Fact]
        public void SilentSmtpJobEndsWhenTheSendCannotStart()
        {
            string sFile = WriteFile(sFolder, "Report_000001.gif", "page 1");
            string sBadTo = Job(Settings(sFolder, Subject(), "EmailTo", "not-an-address"), 1, sFile);
            string sNoServer = Job(Settings(sFolder, Subject(), "SMTPServer", ""), 1, sFile);

            // A bad recipient and an empty server must both still end with exit code 0 and remove
            // their job keys; only the bad address is checked in the log.
            Assert.Equal(0, Run(sBadTo));
            Assert.Equal(0, Run(sNoServer));

            Assert.Contains("Invalid e-mail address: 'not-an-address'", Log());
            Assert.False(KeyExists(sBadTo));
            Assert.False(KeyExists(sNoServer));
        }

        [Fact]
        public void MapiJobGoesToTheDefaultMailClient()
        {
            string sOutbox = Path.Combine(sFolder, "outbox");
            Directory.CreateDirectory(sOutbox);
            // MAPI_OUTBOX goes into the program's environment; each message that reaches the
            // default mail client is expected there as one text file, which is read back below.
            var dEnvironment = new Dictionary<string, string> { { "MAPI_OUTBOX", sOutbox } };
            string sPage1 = WriteFile(sFolder, "Report_000001.gif", "page 1");
            string sPage2 = WriteFile(sFolder, "Report_000002.gif", "page 2");
            string sSubject = Subject();
            string sSilent = Settings(sFolder, sSubject, "SenderClient", "0", "EmailCc", "cc@example.com", "EmailBcc", "bcc@example.com");
            string sInteractive = Settings(sFolder, "", "SenderClient", "0", "EmailSendSilently", "No",
                "LastEmailTo", "last@example.com", "LastEmailSubject", sSubject + " popup");

            Assert.Equal(0, WaitForExit(Start(dEnvironment, Job(sSilent, 1, sPage1, sPage2))));
            Assert.Equal(0, WaitForExit(Start(dEnvironment, Job(sInteractive, 1, sPage1))));

            string[] sMessages = Directory.GetFiles(sOutbox).Select(File.ReadAllText).ToArray();
            string sDirect = sMessages.Single(s => s.Contains("Subject: " + sSubject + "\n"));
            // The silent job must reach the client without a dialog, with each recipient in an
            // SMTP address form and the attachments as full paths in job order.
            Assert.Equal("Dialog: no\nTo: boss@example.com <SMTP:boss@example.com>\nCc: cc@example.com <SMTP:cc@example.com>\n" +
                "Bcc: bcc@example.com <SMTP:bcc@example.com>\nSubject: " + sSubject + "\nAttachment: " + sPage1 +
                "\nAttachment: " + sPage2 + "\n\nPages attached.\n", sDirect);
            Assert.StartsWith("Dialog: yes\nTo: last@example.com", sMessages.Single(s => s.Contains(sSubject + " popup")));
            Assert.Contains("E-mail has been sent with default e-mail client to 'boss@example.com' with attachment: 'Report_000001.gif', 'Report_000002.gif'", Log());

            // The mail client refuses a missing file; the program has said so and logs the error.
            var pMissing = Start(dEnvironment, Job(sSilent, 1, sPage1, Path.Combine(sFolder, "Report_000009.gif")));
            Drive(MESSAGE_BOX, "key Return");
            Assert.Equal(0, WaitForExit(pMissing));
            Assert.Contains("E-mail sending error with default e-mail client to 'boss@example.com': 'Attachment not found'", Log());
        }

        [Fact]
        public void MapiUnavailableFallsBackToSmtp()
        {
            // Clearing LD_LIBRARY_PATH drops the library folder that Start adds, so MAPI cannot
            // initialize and the program is expected to fall back to SMTP.
            var dNoMapi = new Dictionary<string, string> { { "LD_LIBRARY_PATH", "" } };
            string sSubject = Subject();
            string sFile = WriteFile(sFolder, "Report_000001.gif", "page 1");
            string sNoServer = Job(Settings(sFolder, Subject(), "SenderClient", "0", "SMTPServer", ""), 1, sFile);

            Assert.Equal(0, WaitForExit(Start(dNoMapi, Job(Settings(sFolder, sSubject, "SenderClient", "0"), 1, sFile))));
            Assert.Equal(0, WaitForExit(Start(dNoMapi, sNoServer)));

            Assert.NotNull(FindMail(sSubject));
            Assert.Contains("Couldn't initialize MAPI! Sending with SMTP.", Log());
            Assert.Contains("Couldn't send with SMTP! SMTP settings needed to be set first.", Log());
            Assert.False(KeyExists(sNoServer));
        }

        [Fact]
        public void JobForX64OutlookIsHandedToWelroMex64()
        {
            // Through MONO_REGISTRY_PATH, this folder holds HKEY_LOCAL_MACHINE for both the writer
            // process and the program.
            string sMachine = NewFolder();
            string sArgsFile = Path.Combine(Bin, "WelroMex64.args");
            File.Delete(sArgsFile);
            // The empty name sets the key's default value, which names the default mail client.
            WriteKey(@"Software\Clients\Mail", "", "Microsoft Outlook");
            try
            {
                // The machine's Office settings go into a registry folder of the test's own.
                var psiWriter = new System.Diagnostics.ProcessStartInfo("csharp", "-e 'Microsoft.Win32.Registry.SetValue(" +
                    "@\"HKEY_LOCAL_MACHINE\\Software\\Microsoft\\Office\\16.0\\Outlook\", \"Bitness\", \"x64\");'");
                psiWriter.UseShellExecute = false;
                psiWriter.EnvironmentVariables["MONO_REGISTRY_PATH"] = sMachine;
                System.Diagnostics.Process.Start(psiWriter).WaitForExit();
                string sJob = Job(Settings(sFolder, Subject(), "SenderClient", "0"), 1, WriteFile(sFolder, "Report_000001.gif", "page 1"));
                Assert.Equal(0, WaitForExit(Start(new Dictionary<string, string> { { "MONO_REGISTRY_PATH", sMachine } }, sJob)));

                // Waits up to 100 polls of 100 ms, ten seconds in all, for a non-empty args file,
                // because the handed-off process may still be writing after WelroMex has exited.
                for (int i = 0; i < 100 && !(File.Exists(sArgsFile) && new FileInfo(sArgsFile).Length > 0); i++)
                    Thread.Sleep(100);
                // Only the job key is passed on, and the job key is not deleted.
                Assert.Equal(new[] { sJob }, File.ReadAllLines(sArgsFile));
                Assert.True(KeyExists(sJob));
            }
            finally
            {
                // Removes the default mail client entry from HKEY_CURRENT_USER, which every later
                // test shares, even when an assertion fails.
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(@"Software\Clients");
            }
        }

        [Fact]
        public void BrowserPluginJobSendsTheGivenFile()
        {
            string sSubject = Subject();
            WriteFile(sFolder, "My Page.gif", "page");
            // "file:" and "///" are cut, so a fourth "/" keeps the path absolute.
            Assert.Equal(0, Run(Settings(sFolder, sSubject), "x", "file:///" + sFolder + "/My%20Page.gif"));
            Assert.Equal("page", Encoding.ASCII.GetString(FindMail(sSubject).Attachments["My Page.gif"]));

            // An http file is downloaded into the application-data folder, over an older longer one.
            WriteFile(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Web.txt", new string('x', 500));
            // Binding port 0 and then stopping gets a free port from the system for the
            // HttpListener.
            var tlPort = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            tlPort.Start();
            int iPort = ((IPEndPoint)tlPort.LocalEndpoint).Port;
            tlPort.Stop();
            var hlServer = new HttpListener();
            hlServer.Prefixes.Add("http://127.0.0.1:" + iPort + "/");
            hlServer.Start();
            hlServer.BeginGetContext(ar =>
            {
                HttpListenerContext hcContext = hlServer.EndGetContext(ar);
                byte[] bContent = Encoding.ASCII.GetBytes("downloaded");
                hcContext.Response.OutputStream.Write(bContent, 0, bContent.Length);
                hcContext.Response.Close();
            }, null);
            sSubject = Subject();
            // Web.txt already holds 500 characters, so the equality check below also fails if the
            // download leaves the tail of the older content in place.
            Assert.Equal(0, Run(Settings(sFolder, sSubject), "x", "http://127.0.0.1:" + iPort + "/Web.txt"));
            hlServer.Stop();
            Assert.Equal("downloaded", Encoding.ASCII.GetString(FindMail(sSubject).Attachments["Web.txt"]));
        }

        private static string[] ZipEntries(string sSubject, string sZipName)
        {
            using (var zaZip = new ZipArchive(new MemoryStream(FindMail(sSubject).Attachments[sZipName])))
                return zaZip.Entries.Select(e => e.FullName).OrderBy(s => s).ToArray();
        }

        [Fact]
        public void HtmlAndManyPagesAreSentInOneZip()
        {
            // Webfont1 and Webfont2 appear in font-family rules of the htm and the css, and
            // Webfont3 in neither, so only the first two fonts are expected in the zip, each in
            // every extension present.
            string sHtml = WriteFile(sFolder, "Report.htm", "<style>p {\n  font-family: \"Webfont1\";\n}</style>\n");
            WriteFile(sFolder, "Report.css", "td {\n  font-family: \"Webfont2\";\n}\n");
            WriteFile(sFolder, "Report_items/images/i1.gif", "item");
            foreach (string sFont in new[] { "Webfont1.ttf", "Webfont1.eot", "Webfont2.ttf", "Webfont3.ttf" })
                WriteFile(sFolder, sFont, sFont);
            string sSubject = Subject();
            Assert.Equal(0, Run(Job(Settings(sFolder, sSubject), 37, sHtml)));
            Assert.Equal(new[] { "Report.css", "Report.htm", "Report_items/images/i1.gif", "Webfont1.eot", "Webfont1.ttf", "Webfont2.ttf" },
                ZipEntries(sSubject, "Report.zip"));

            // Five pages are named Scan_00000N(A).gif; with format 1 they are expected in one zip
            // named after the page name without its number, and no copy of that zip may stay in
            // the temp folder.
            string[] sPages = Enumerable.Range(1, 5).Select(i => WriteFile(sFolder, "Scan_00000" + i + "(A).gif", "page")).ToArray();
            sSubject = Subject();
            Assert.Equal(0, Run(Job(Settings(sFolder, sSubject), 1, sPages)));
            Assert.Equal(sPages.Select(Path.GetFileName).ToArray(), ZipEntries(sSubject, "Scan (A).zip"));
            Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), "Scan (A).zip")));
        }

        [Fact]
        public void CompanionFilesAreAttachedAndMissingOnesListed()
        {
            WriteFile(sFolder, "Doc.xml", "<doc/>");
            string sSubject = Subject();
            // The second page does not exist, so the program shows a message box and lists the
            // page in the mail body, while Doc.xml beside the pages is attached first.
            var pXml = Start(null, Job(Settings(sFolder, sSubject), 31, WriteFile(sFolder, "Doc_000001.gif", "page"),
                Path.Combine(sFolder, "Doc_000002.gif")));
            Drive(MESSAGE_BOX, "key Return");
            Assert.Equal(0, WaitForExit(pXml));
            Mail mMail = FindMail(sSubject);
            Assert.Equal(new[] { "Doc.xml", "Doc_000001.gif" }, mMail.Attachments.Keys.ToArray());
            Assert.Contains("Missing files from attachment:\n'Doc_000002.gif'", mMail.Text);

            WriteFile(sFolder, "Page_000001.gif", "image");
            sSubject = Subject();
            // An htm page is expected to bring along the gif of the same name.
            Assert.Equal(0, Run(Job(Settings(sFolder, sSubject), 26, WriteFile(sFolder, "Page_000001.htm", "<img>"))));
            Assert.Equal(new[] { "Page_000001.htm", "Page_000001.gif" }, FindMail(sSubject).Attachments.Keys.ToArray());
        }

        [Fact]
        public void BadCommandLineIsRefused()
        {
            // Without arguments the program shows a message box and exits with code 1, the only
            // nonzero exit these tests expect.
            var pNoArguments = Start(null);
            Drive(MESSAGE_BOX, "key Return");
            Assert.Equal(1, WaitForExit(pNoArguments));
        }
    }
}
