/*
 * Runs a driver setup program from a fixed folder under the 32-bit Program Files directory and
 * waits for it to finish. It then appends a success or failure line to a log file. ProgramFilesx86
 * picks the base directory that Main builds the setup path from.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace DriverInstallation2
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("Installing USB Drivers...");

            try
            {

                string basefolder = Path.Combine(ProgramFilesx86(), "Sample Devices Ltd\\dipperLog Software");
                var psi = new ProcessStartInfo(Path.Combine(basefolder, "CDM21228_Setup.exe"));
                psi.UseShellExecute = false;
                // Setting the working directory makes relative paths inside the setup resolve
                // against its own folder.
                psi.WorkingDirectory = basefolder;
                Console.WriteLine(psi.WorkingDirectory);
                var setup = Process.Start(psi);
                setup.WaitForExit();
                if (setup.ExitCode != 0) throw new Exception($"Driver setup exited with code {setup.ExitCode}");
                // The log path is relative, so it lands in this process's current directory, not
                // basefolder.
                File.AppendAllText("usb-driver-install.log", $"Successfully installed drivers at {DateTime.Now}\r\n");
                Console.WriteLine("Done!");
            }
            catch (Exception ex)
            {
                File.AppendAllText("usb-driver-install.log", $"Failed to install drivers at {DateTime.Now} {ex}\r\n");
            }
            // Exit code is 0 even after a failure; only the log records the outcome.
            Environment.Exit(0);
        }

        static string ProgramFilesx86()
        {
            string pf = Environment.GetEnvironmentVariable("ProgramFiles");
            try
            {
                string s = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
                // The variable is absent on 32-bit Windows, where plain ProgramFiles already holds
                // the 32-bit programs.
                if (s == null) return pf;
                if (!Directory.Exists(s)) return pf;
                return s;
            }
            catch (Exception)
            {
                return pf;
            }
        }
    }
}
