// Stand-in for SevenZipSharp, the managed wrapper of the Windows 7z.dll, which is neither served by
// NuGet here nor loadable on Linux. It has only the members that Program.InitAttachments calls and
// hands the ZIP work to the framework's System.IO.Compression.
using System.IO;
using System.IO.Compression;

namespace SevenZip
{
    public enum OutArchiveFormat { Zip };
    public enum CompressionMode { Create, Append };

    public class SevenZipCompressor
    {
        public static string LibraryPath;

        public OutArchiveFormat ArchiveFormat { get; set; }
        public CompressionMode CompressionMode { get; set; }
        public bool PreserveDirectoryRoot { get; set; }

        // Nothing is loaded: the path is only kept.
        public static void SetLibraryPath(string sLibraryPath)
        {
            LibraryPath = sLibraryPath;
        }

        // Each file is stored under its own name.
        public void CompressFiles(string sArchiveName, params string[] sFileNames)
        {
            using (ZipArchive zaArchive = OpenArchive(sArchiveName))
            {
                foreach (string sFileName in sFileNames)
                    AddFile(zaArchive, sFileName, GetName(sFileName));
            }
        }

        // The folder's files are stored by their paths inside it, under the folder's own name when
        // PreserveDirectoryRoot is set.
        public void CompressDirectory(string sDirectory, string sArchiveName)
        {
            string sFolder = LocalPath(sDirectory).TrimEnd(Path.DirectorySeparatorChar);
            string sRoot = PreserveDirectoryRoot ? GetName(sFolder) + "/" : "";
            using (ZipArchive zaArchive = OpenArchive(sArchiveName))
            {
                foreach (string sFile in Directory.GetFiles(sFolder, "*", SearchOption.AllDirectories))
                    AddFile(zaArchive, sFile, sRoot + sFile.Substring(sFolder.Length + 1).Replace(Path.DirectorySeparatorChar, '/'));
            }
        }

        // Create replaces an old archive of the same name; Append adds to it.
        private ZipArchive OpenArchive(string sArchiveName)
        {
            string sArchive = LocalPath(sArchiveName);
            if (CompressionMode == CompressionMode.Append)
                return ZipFile.Open(sArchive, ZipArchiveMode.Update);
            File.Delete(sArchive);
            return ZipFile.Open(sArchive, ZipArchiveMode.Create);
        }

        private static void AddFile(ZipArchive zaArchive, string sFileName, string sEntryName)
        {
            if (zaArchive.Mode == ZipArchiveMode.Update)
            {
                ZipArchiveEntry zeOld = zaArchive.GetEntry(sEntryName);
                if (zeOld != null)
                    zeOld.Delete();
            }
            zaArchive.CreateEntryFromFile(LocalPath(sFileName), sEntryName);
        }

        // Callers join paths with "\\" whatever the system.
        private static string LocalPath(string sPath)
        {
            return sPath.Replace('\\', Path.DirectorySeparatorChar);
        }

        private static string GetName(string sPath)
        {
            return sPath.Substring(sPath.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
        }
    }
}
