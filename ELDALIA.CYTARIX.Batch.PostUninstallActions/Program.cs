/*
 * Finds the folder that holds the batch service executable and starts that executable elevated
 * with the "uninstall" argument. Main first tries a fixed ProgramData folder built from the entry
 * assembly's company and product names. If the executable is not there, InstallPath keeps
 * prompting until CheckPath accepts a folder. CheckPath stores the accepted folder in the shared
 * static installDir, so Main builds the executable path only after one of these two routes has set
 * it. Any exception is printed, and the window then waits for Enter.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;


namespace ELDALIA.CYTARIX.Batch.PostUninstallActions
{
    class Program
    {

        /// <summary>
        /// Stays empty until Main or CheckPath assigns the folder that was confirmed to contain the
        /// service executable.
        /// </summary>
        static string installDir = string.Empty;
        static string DefaultPath
        {
            get
            {
                // Recomputed on every read from the entry assembly's version resource. For
                // example, company A and product B give C:\ProgramData\A\B.
                FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                return "C:\\ProgramData\\" + versionInfo.CompanyName + "\\" + versionInfo.ProductName;
            }
        }



        static void Main(string[] args)
        {
            try
            {

                if (File.Exists(DefaultPath + "\\PB.CYTARIX.Batch.WindowService.exe"))
                {
                    installDir = DefaultPath;
                }
                else
                {
                    InstallPath();
                }

                Console.Clear();
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine("**************************************************************");
                Console.WriteLine("*    CYTARIX Batch Processing Windows Service                    *");
                Console.WriteLine("**************************************************************");
                Console.WriteLine();

                Console.ForegroundColor = ConsoleColor.Cyan;
                Console.WriteLine("Installing CYTARIX Batch Service");
                Console.ForegroundColor = ConsoleColor.White;

                Process uninstallProcess = new Process();

                // Path.Combine keeps the exe's folder whole where the separator is not a backslash
                // (Mono), so the service finds its own assemblies beside it.
                uninstallProcess.StartInfo.FileName = Path.Combine(installDir, "PB.CYTARIX.Batch.WindowService.exe");
                uninstallProcess.StartInfo.Arguments = "uninstall";
                // The "runas" verb is applied only through the shell, so the child process asks
                // for administrator rights.
                uninstallProcess.StartInfo.UseShellExecute = true;
                uninstallProcess.StartInfo.CreateNoWindow = false;
                uninstallProcess.StartInfo.RedirectStandardOutput = false;
                uninstallProcess.StartInfo.Verb = "runas";
                // Start returns without waiting for the uninstall to finish. If the elevation
                // prompt is declined, Start throws and the catch below reports it.
                uninstallProcess.Start();

            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + e.Message);
                // Keeps the console open so the error can be read before the process ends.
                Console.ReadLine();
            }
        }

        private static void InstallPath()
        {
            // Leaves the loop only when CheckPath accepts the input, so an invalid path repeats
            // the whole prompt.
            while (true)
            {
                Console.ForegroundColor = ConsoleColor.Yellow;
                Console.WriteLine("**************************************************************");
                Console.WriteLine("*    Installation Path                                       *");
                Console.WriteLine("**************************************************************");
                Console.WriteLine();
                Console.WriteLine();

                Console.ForegroundColor = ConsoleColor.Cyan;
                Console.WriteLine("Enter Full Installation Path:");
                Console.ForegroundColor = ConsoleColor.White;
                Console.Write("Enter Path: ");
                // Strips prompt text pasted back in along with surrounding spaces, so "Enter Path:
                // D:\Svc " becomes "D:\Svc".
                string userResponse = Console.ReadLine().Replace("Enter Path: ", "").Trim();

                if (CheckPath(userResponse)) { break; }
            }
        }


        /// <summary>
        /// Returns true only when the directory exists and holds the service executable, and only
        /// then sets installDir. Each rejection waits for Enter, clears the screen and returns
        /// false so the caller prompts again.
        /// </summary>
        static bool CheckPath(string userResponse)
        {
            if (Directory.Exists(userResponse))
            {
                if (File.Exists(userResponse + "\\PB.CYTARIX.Batch.WindowService.exe"))
                {
                    installDir = userResponse;
                }
                else
                {
                    Console.WriteLine("Input Error: The provided directory does contain the CYTARIX Batch program");
                    Console.WriteLine();
                    Console.ForegroundColor = ConsoleColor.Gray;
                    Console.WriteLine("Press Any Key To Try Again");
                    Console.ReadLine();
                    Console.Clear();
                    return false;
                }
            }
            else
            {
                Console.WriteLine("Input Error: The provided directory does not exist");
                Console.WriteLine();
                Console.ForegroundColor = ConsoleColor.Gray;
                Console.WriteLine("Press Any Key To Try Again");
                Console.ReadLine();
                Console.Clear();
                return false;
            }
            return true;
        }
    }
}
