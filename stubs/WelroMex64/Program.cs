// Stand-in for WelroMex64.exe, the 64-bit e-mail sender that WelroMex hands a job to when the
// default mail client is a 64-bit Outlook: it writes the arguments it received, one per line, to
// WelroMex64.args beside itself.
using System.IO;
using System.Reflection;

namespace WelroMex64
{
    static class Program
    {
        static void Main(string[] args)
        {
            File.WriteAllLines(Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "WelroMex64.args"), args);
        }
    }
}
