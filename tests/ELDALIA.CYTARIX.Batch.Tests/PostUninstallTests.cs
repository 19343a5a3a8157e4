/*
 * Runs the post-uninstall helper under mono and answers its folder prompts through standard input.
 * The first answer is a missing path, the second a folder without the service, and the third a
 * folder holding a copy of the service executable. The test passes only if the output shows the
 * missing-folder error, then the no-service error, then the uninstall message, in that order.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace ELDALIA.CYTARIX.Batch.Tests
{
    public class PostUninstallTests
    {
        [Fact]
        public void HelperAsksUntilTheFolderHoldsTheServiceThenStartsItsUninstall()
        {
            var install = TestEnvironment.NewFolder();
            // These two copied files are what make the third folder count as holding the service.
            foreach (var file in new[] { "PB.CYTARIX.Batch.WindowService.exe", "Topshelf.dll" })
                File.Copy(Path.Combine(AppContext.BaseDirectory, file), Path.Combine(install, file));
            var missing = Path.Combine(install, "missing");
            var withoutService = TestEnvironment.NewFolder();
            var info = new ProcessStartInfo("mono", $"\"{Path.Combine(AppContext.BaseDirectory, "ELDALIA.CYTARIX.Batch.PostUninstallActions.exe")}\"")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            // Asks mono to map Windows-style paths onto the file system.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";

            var helper = Process.Start(info);
            // Answers are separated by empty lines. Closing the input next ends it, so ReadToEnd
            // returns once the helper exits.
            helper.StandardInput.Write($"{missing}\n\n{withoutService}\n\n{install}\n");
            helper.StandardInput.Close();
            var output = helper.StandardOutput.ReadToEnd();

            var missingError = output.IndexOf("Input Error: The provided directory does not exist");
            var noServiceError = output.IndexOf("Input Error: The provided directory does contain the CYTARIX Batch program");
            var uninstall = output.IndexOf("uninstall: no Windows service manager here; it would uninstall the service CytarixBatch");
            // Checking the positions proves the order of the three messages. The full output
            // becomes the failure message.
            Assert.True(missingError >= 0 && noServiceError > missingError && uninstall > noServiceError, output);
        }
    }
}
