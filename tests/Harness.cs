using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelroMex.Tests
{
    /// <summary>
    /// Runs bin/WelroMex.exe as the calling program does: writes the job into the registry (the
    /// test process shares its HOME, and so HKEY_CURRENT_USER, with the program), starts it and
    /// works its windows with xdotool. build.sh sets DISPLAY and the SMTP server.
    /// </summary>
    static class Harness
    {
        public static readonly string Bin = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ".."));
        public static readonly string Maildir = Environment.GetEnvironmentVariable("WELROMEX_TEST_MAILDIR");

        public static string NewFolder()
        {
            string sFolder = Path.Combine(Path.GetTempPath(), "welromex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(sFolder);
            return sFolder;
        }

        public static string WriteFile(string sFolder, string sName, string sText)
        {
            string sPath = Path.Combine(sFolder, sName);
            Directory.CreateDirectory(Path.GetDirectoryName(sPath));
            File.WriteAllText(sPath, sText);
            return sPath;
        }

        public static void WriteKey(string sKey, params object[] oNamesAndValues)
        {
            using (RegistryKey rkKey = Registry.CurrentUser.CreateSubKey(sKey))
            {
                for (int i = 0; i < oNamesAndValues.Length; i += 2)
                    rkKey.SetValue((string)oNamesAndValues[i], oNamesAndValues[i + 1]);
                rkKey.Flush();
            }
        }

        public static string ReadValue(string sKey, string sName)
        {
            using (RegistryKey rkKey = Registry.CurrentUser.OpenSubKey(sKey))
                return rkKey == null ? null : (string)rkKey.GetValue(sName);
        }

        public static bool KeyExists(string sKey)
        {
            using (RegistryKey rkKey = Registry.CurrentUser.OpenSubKey(sKey))
                return rkKey != null;
        }

        /// <summary>
        /// A settings key whose AppSettings send silently over SMTP to the test server, logging
        /// into sLogFolder; oValues override these.
        /// </summary>
        public static string Settings(string sLogFolder, string sSubject, params object[] oValues)
        {
            string sKey = @"Software\WelroMexTest\Settings" + Guid.NewGuid().ToString("N");
            WriteKey(sKey + @"\AppSettings", "SenderClient", "1", "SMTPServer", "127.0.0.1",
                "SMTPPort", Environment.GetEnvironmentVariable("WELROMEX_TEST_SMTP_PORT"),
                "SMTPUserName", "printer@example.com", "EmailSendSilently", "Yes",
                "EmailTo", "boss@example.com", "EmailSubject", sSubject, "EmailBody", "Pages attached.",
                "LoggingEnabled", "Yes", "LoggingDirectory", sLogFolder);
            WriteKey(sKey + @"\AppSettings", oValues);
            return sKey;
        }

        /// <summary>
        /// A mail job key as the calling program writes it.
        /// </summary>
        public static string Job(string sSettingsKey, int iFileFormat, params string[] sFiles)
        {
            string sKey = @"Software\WelroMexTest\Job" + Guid.NewGuid().ToString("N");
            WriteKey(sKey, "AttachmentCount", sFiles.Length, "FileFormat", iFileFormat, "Settings", sSettingsKey);
            for (int i = 0; i < sFiles.Length; i++)
                WriteKey(sKey, "Attachment" + (i + 1), sFiles[i]);
            return sKey;
        }

        public static Process Start(IDictionary<string, string> dEnvironment, params string[] sArgs)
        {
            ProcessStartInfo psiStart = new ProcessStartInfo("mono",
                "\"" + Path.Combine(Bin, "WelroMex.exe") + "\" " + string.Join(" ", sArgs.Select(s => "\"" + s + "\"")));
            psiStart.UseShellExecute = false;
            psiStart.EnvironmentVariables["MONO_IOMAP"] = "all";
            psiStart.EnvironmentVariables["LD_LIBRARY_PATH"] = Path.Combine(Bin, "stubs");
            if (dEnvironment != null)
                foreach (KeyValuePair<string, string> kv in dEnvironment)
                    psiStart.EnvironmentVariables[kv.Key] = kv.Value;
            return Process.Start(psiStart);
        }

        public static int WaitForExit(Process pProcess)
        {
            if (!pProcess.WaitForExit(60000))
            {
                pProcess.Kill();
                Assert.Fail("WelroMex did not end");
            }
            return pProcess.ExitCode;
        }

        public static int Run(params string[] sArgs)
        {
            return WaitForExit(Start(null, sArgs));
        }

        /// <summary>
        /// Waits for the window titled sTitle, focuses it and runs the xdotool commands, each a
        /// command with its arguments ("key Return", "type text").
        /// </summary>
        public static void Drive(string sTitle, params string[] sCommands)
        {
            // One waiting search, not a poll: every new X connection is a chance for another
            // client's to be refused.
            string sWindow = Xdotool("search --sync --name \"^" + sTitle + "$\"").Split('\n')[0].Trim();
            Assert.True(sWindow != "", "No window '" + sTitle + "'");
            Thread.Sleep(300);
            Xdotool("windowfocus --sync " + sWindow);
            foreach (string sCommand in sCommands)
                Xdotool(sCommand);
        }

        private static string Xdotool(string sArgs)
        {
            ProcessStartInfo psiStart = new ProcessStartInfo("xdotool", sArgs);
            psiStart.UseShellExecute = false;
            psiStart.RedirectStandardOutput = true;
            using (Process pProcess = Process.Start(psiStart))
            {
                if (!pProcess.WaitForExit(20000))
                    pProcess.Kill();
                return pProcess.StandardOutput.ReadToEnd();
            }
        }

        /// <summary>
        /// The message that the SMTP server received with this subject.
        /// </summary>
        public static Mail FindMail(string sSubject)
        {
            foreach (string sFile in Directory.GetFiles(Path.Combine(Maildir, "new")))
            {
                string sText = File.ReadAllText(sFile);
                if (sText.Contains("\nSubject: " + sSubject + "\n"))
                    return new Mail(sText);
            }
            return null;
        }
    }

    class Mail
    {
        public string Text;
        public Dictionary<string, byte[]> Attachments = new Dictionary<string, byte[]>();

        public Mail(string sText)
        {
            Text = sText;
            foreach (Match m in Regex.Matches(sText, @"filename=""?([^""\r\n]+)""?\r?\n\r?\n([A-Za-z0-9+/=\r\n]+)"))
                Attachments[m.Groups[1].Value] = Convert.FromBase64String(m.Groups[2].Value);
        }
    }
}
