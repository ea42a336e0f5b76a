using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Resources;
using Telvonex.Localization.Components.AssemblyLinker;
using Telvonex.Localization.Components.Translation;
using Xunit;

namespace Telvonex.Localization.Components.Tests
{
    public class SatelliteAssemblyWriterTests
    {
        [Fact]
        public void ResourceFilesAreLinkedIntoASatelliteAssembly()
        {
            var folder = TempFolder.Create();
            PutAssemblyLinkerOnPath(folder);
            var resourceFile = Path.Combine(folder, "Strings.de-DE.resources");
            using (var writer = new ResourceWriter(resourceFile))
            {
                writer.AddResource("Save", "Speichern");
            }

            var destination = Directory.CreateDirectory(Path.Combine(folder, "de-DE")).FullName;
            var source = typeof(SatelliteAssemblyWriter).Assembly.Location;
            new SatelliteAssemblyWriter(new DirectoryHelper()).WriteSatelliteAssemblyWithLinker(source, new[] { resourceFile }, "de-DE", destination);

            var satellite = Assembly.LoadFile(Path.Combine(destination, "Telvonex.Localization.Components.resources.dll"));
            Assert.Equal("de-DE", satellite.GetName().CultureName);
            using (var reader = new ResourceReader(satellite.GetManifestResourceStream("Strings.de-DE.resources")))
            {
                reader.GetResourceData("Save", out _, out var data);
                Assert.Contains("Speichern", System.Text.Encoding.UTF8.GetString(data));
            }
        }

        /// <summary>
        /// The writer starts "al.exe"; Mono names the linker "al", so an al.exe script handing on
        /// to it goes first on PATH.
        /// </summary>
        private static void PutAssemblyLinkerOnPath(string folder)
        {
            if (Environment.OSVersion.Platform != PlatformID.Unix)
            {
                return;
            }

            var shim = Path.Combine(folder, "al.exe");
            File.WriteAllText(shim, "#!/bin/sh\nexec al \"$@\"\n");
            Process.Start("chmod", "+x \"" + shim + "\"").WaitForExit();
            Environment.SetEnvironmentVariable("PATH", folder + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }
    }
}
