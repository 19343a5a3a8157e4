using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Xml.Linq;
using Xunit;

namespace ELDALIA.CYTARIX.Batch.Tests
{
    /// <summary>
    /// The configuration app's start, read from its build: WPF does not run here.
    /// </summary>
    public class ConfigurationAppTests
    {
        [Fact]
        public void StartupUriNamesAWindowTheBuiltExeHolds()
        {
            var folder = Path.Combine(TestEnvironment.RepositoryRoot, "ELDALIA.CYTARIX.Batch.Configuration");
            var startupUri = (string)XDocument.Load(Path.Combine(folder, "App.xaml")).Root.Attribute("StartupUri");
            var exe = Assembly.LoadFile(Path.Combine(folder, "bin", "Debug", "ELDALIA.CYTARIX.Batch.Configuration.exe"));
            string[] compiled;
            using (var reader = new ResourceReader(exe.GetManifestResourceStream("ELDALIA.CYTARIX.Batch.Configuration.g.resources")))
                compiled = reader.Cast<System.Collections.DictionaryEntry>().Select(entry => (string)entry.Key).ToArray();

            // WPF resolves the relative URI from the assembly's root, pack://application:,,,/
            var resolved = new Uri(new Uri("http://application/"), startupUri).AbsolutePath.TrimStart('/').ToLowerInvariant();
            Assert.Contains(Path.ChangeExtension(resolved, ".baml"), compiled);
        }
    }
}
