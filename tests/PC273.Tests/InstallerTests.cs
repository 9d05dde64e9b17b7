using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Runtime.InteropServices;
using CustomInstallAction;
using Xunit;

namespace PC273.Tests
{
    public class InstallerTests
    {
        [DllImport("libc")]
        private static extern int dup(int fd);

        [DllImport("libc")]
        private static extern int dup2(int oldFd, int newFd);

        // What the installer and the programs it starts write to the standard output
        private static string CaptureStandardOutput(Action action)
        {
            string file = Path.GetTempFileName();
            using (FileStream capture = new FileStream(file, FileMode.Create))
            {
                // Keep a copy of descriptor 1 so the real standard output can be put back.
                // Pointing descriptor 1 itself at the file also catches what started programs
                // write, which setting Console.Out would not.
                int standardOutput = dup(1);
                dup2((int)capture.SafeFileHandle.DangerousGetHandle(), 1);
                try
                {
                    action();
                }
                finally
                {
                    // Flush before restoring, or text still in Console.Out's buffer would reach
                    // the real standard output instead of the file.
                    Console.Out.Flush();
                    dup2(standardOutput, 1);
                }
            }
            // Read only after the FileStream is closed and descriptor 1 is restored, so all writes
            // have reached the file.
            string output = File.ReadAllText(file);
            File.Delete(file);
            return output;
        }

        [Fact]
        public void Install_RunsWdregOnTheInfInTheTargetDir()
        {
            // The test's folder holds Redist\wdreg.exe and Redist\windrvr6.inf, as an installed PC-273
            string targetDir = Path.GetDirectoryName(typeof(InstallerTests).Assembly.Location) + "/";
            PC273installer installer = new PC273installer();
            installer.Context = new InstallContext();
            installer.Context.Parameters["TargetDir"] = targetDir;  // as Windows' InstallUtil parses /TargetDir=

            // The expected path keeps the forward slash ending targetDir and has a backslash
            // before windrvr6.inf, so both separators must stay as they are.
            string output = CaptureStandardOutput(() => installer.Install(new Hashtable()));

            Assert.Contains("wdreg: installing " + targetDir + "Redist\\windrvr6.inf", output);
        }
    }
}
