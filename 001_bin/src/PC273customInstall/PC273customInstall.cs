using System;
using System.Configuration.Install;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;
using System.Security.AccessControl;
using System.IO;

namespace CustomInstallAction
{
    [RunInstaller(true)]
    public class PC273installer : Installer
    {
        public PC273installer()
        {
        }

        //******************************************************************
        //This function gets called when a user installs the application *
        //******************************************************************
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            //This sets the permissions to one existing folder
            bool successful = false;
            string dir = string.Empty;

            try
            {
                dir = Context.Parameters["TargetDir"].ToString();
            }
            catch
            {

            }
            if (dir.Length > 0)
            {
                try
                {
                    AddDirectorySecurity(dir, System.Environment.MachineName + "\\" + "ASPNET",
                                    FileSystemRights.ReadAndExecute, AccessControlType.Allow);

                    AddDirectorySecurity(dir, System.Environment.MachineName + "\\" + "ASPNET",
                                    FileSystemRights.Read, AccessControlType.Allow);

                    RemoveDirectorySecurity(dir, System.Environment.MachineName + "\\" + "ASPNET",
                                    FileSystemRights.Delete, AccessControlType.Deny);
                    successful = true;
                }
                catch (Exception e)
                {
                }
                if (!successful)
                {
                    try
                    {
                        AddDirectorySecurity(dir, "NT AUTHORITY" + "\\" + "LOCAL SERVICE",
                                    FileSystemRights.ReadAndExecute, AccessControlType.Allow);

                        AddDirectorySecurity(dir, "NT AUTHORITY" + "\\" + "LOCAL SERVICE",
                                        FileSystemRights.Read, AccessControlType.Allow);


                        RemoveDirectorySecurity(dir, "NT AUTHORITY" + "\\" + "LOCAL SERVICE",
                                        FileSystemRights.Delete, AccessControlType.Deny);
                        successful = true;
                    }
                    catch (Exception e)
                    {
                    }
                }

            }

            InstallWinDriver(dir);
        }

        //*********************************************************************
        //This function gets called when the installation is committed.      *
        //*********************************************************************
        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);

        }

        //*********************************************************************
        //This function gets called when to install needs to Roll Back. *
        //This could occur when the user cancells the installation or there   *
        // was a problem during installation.                                 *
        //*********************************************************************
        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);

        }

        //*********************************************************************
        //This function gets called when the user uninstalls the application *
        //*********************************************************************
        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
        }

        public static void Main()
        {


        }

        //******************************************************************
        // Add folder permissions for the user
        //******************************************************************
        private static void AddDirectorySecurity(string folderName, string account, FileSystemRights rights, AccessControlType controlType)
        {
            // Create a new DirectoryInfo object.
            DirectoryInfo dInfo = new DirectoryInfo(folderName);

            // Get a DirectorySecurity object that represents the current security settings.
            DirectorySecurity dSecurity = dInfo.GetAccessControl();

            // Add the FileSystemAccessRule to the security settings. 
            dSecurity.AddAccessRule(new FileSystemAccessRule(account, rights, InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit, PropagationFlags.None, controlType));

            // Set the new access settings.
            dInfo.SetAccessControl(dSecurity);

        }

        //******************************************************************
        //remove  folder permissions for the user                     *
        //******************************************************************
        public static void RemoveDirectorySecurity(string folderName, string account, FileSystemRights rights, AccessControlType controlType)
        {
            // Create a new DirectoryInfo object.
            DirectoryInfo dInfo = new DirectoryInfo(folderName);

            // Get a DirectorySecurity object that represents the current security settings.
            DirectorySecurity dSecurity = dInfo.GetAccessControl();

            // Remove the FileSystemAccessRule from the security settings.
            dSecurity.RemoveAccessRule(new FileSystemAccessRule(account, rights, controlType));

            // Set the new access settings.
            dInfo.SetAccessControl(dSecurity);

        }

        //******************************************************************
        // Install the windirver.sys                    *
        //******************************************************************
        private void InstallWinDriver(string TargetDir)
        {
            // Define the path and command line of the program we want to
            // run.
            string program = TargetDir + "Redist\\wdreg.exe";
            string arguments = "-inf \"" + TargetDir + "Redist\\windrvr6.inf\" install";

            Console.WriteLine(TargetDir);
            Console.WriteLine(program);
            Console.WriteLine(arguments);

            // Start the program.
            Process proc = Process.Start(program, arguments);

            // Save the process ID.
            int pid = proc.Id;

            // Wait for the program to end.
            proc.WaitForExit();

            // Retrieve the exit code.
            int exitCode = -1;
            if (proc.HasExited) // Just in case. 
                exitCode = proc.ExitCode;
        }


    }

}
