using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Resources;
using CameraCompanion.Properties;
using Common.Telemetry;
using Xunit;

namespace ObbeVia.Tests
{
    public partial class StartTests
    {
        /// <summary>
        /// ObbeVia.g.resources of the built program holds, under the names the code asks for, the
        /// splash screen, the three theme dictionaries (as BAML), every image a theme image extension
        /// names (in the light theme the start sets) and the configuration sheet's images.
        /// </summary>
        [Fact]
        public void TheStartFindsItsResourcesInTheBuiltAssembly()
        {
            var assembly = typeof(Resources).Assembly;
            var program = assembly.GetType("CameraCompanion.Program");
            var themeDictionary = Constant(program, "ThemesDirectory");
            var names = new List<string> { Constant(program, "SplashScreenPath") };
            names.AddRange(new[] { "Light", "Blue", "Light.Dialogs" }.Select(theme => themeDictionary.FormatInvariant(theme).Replace(".xaml", ".baml")));

            var themeImages = LoadableTypes(assembly)
                .Where(type => type.Namespace == "CameraCompanion.Themes" && type.Name.EndsWith("Extension", StringComparison.Ordinal))
                .Select(type => type.GetField("ImageFileName", BindingFlags.Public | BindingFlags.Static))
                .Where(field => field != null)
                .Select(field => (string)field.GetValue(null))
                .ToList();
            Assert.Equal(25, themeImages.Count);
            // The theme image cache reads <assembly>;component/Themes/<theme>/Resources/<image> (its type
            // holds WPF images, so it does not load here).
            names.AddRange(themeImages.Select(image => "pack://application:,,,/ObbeVia;component/Themes/Light/Resources/" + image));
            foreach (var builder in new[] { "ConfigurationSheetBuilder", "CameraSheet.CameraConfigurationSheetBuilder" })
            {
                var type = assembly.GetType("CameraCompanion.Sites.ConfigurationSheet.Private." + builder);
                names.AddRange(type.GetFields(BindingFlags.NonPublic | BindingFlags.Static)
                    .Where(field => field.Name.StartsWith("ConfigurationSheet", StringComparison.Ordinal))
                    .Select(field => (string)field.GetValue(null)));
            }

            var packed = PackedNames(assembly);
            Assert.Empty(names.Select(ResourceName).Where(name => !packed.Contains(name)));
        }

        /// <summary>
        /// Each string the file dialogs take as their filter pairs a text with a pattern
        /// ("Text|*.ext"); without the bar the dialog throws (the system report's save dialog).
        /// </summary>
        [Fact]
        public void FileDialogFiltersPairTextsWithPatterns()
        {
            foreach (var filter in new[] { Resources.SystemReport_SaveFileFilter, Resources.Import_SiteFilter, Resources.Export_SaveFileFilter, Resources.ConfigurationSheetControlViewModel_PDFDocument })
            {
                var parts = filter.Split('|');
                Assert.True(parts.Length % 2 == 0 && parts.Where((part, i) => i % 2 == 1).All(part => part.StartsWith("*", StringComparison.Ordinal)), filter);
            }
        }

        /// <summary>
        /// The texts the program shows in a message box or as a result are sentences, not their
        /// key's words ("Result text success" after a good system report).
        /// </summary>
        [Fact]
        public void MessageBoxTextsAreSentences()
        {
            foreach (var text in new[] { Resources.SystemReport_ResultText_Success, Resources.SystemReport_ResultText_Failed, Resources.HelpButtonControlViewModel_FeedbackSent,
                Resources.HelpButtonControlViewModel_FeedbackError, Resources.UserAccount_NoSignOutInWizard, Resources.UserAccount_NoSignOutWhenLoggedIn, Resources.ExportViewModel_Export_SomeFailed })
            {
                Assert.Matches(@"^[A-Z].*[.?]$", text);
            }
        }

        /// <summary>
        /// A telemetry value is kept as it is, braces and all (error messages, site names).
        /// </summary>
        [Fact]
        public void TelemetryKeepsAValueWithBraces()
        {
            Assert.Equal("Site {north}", TrackData.Create().Add("SiteName", "Site {north}").GetDictionary()["SiteName"]);
        }

        private static string Constant(Type type, string name) =>
            (string)type.GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        // "pack://application:,,,/ObbeVia;component/Themes/Light.xaml" and "/ObbeVia;Component/..." name
        // the entry "themes/light.xaml"; a name without the assembly is relative to it.
        private static string ResourceName(string uri)
        {
            var start = uri.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            return (start < 0 ? uri : uri.Substring(start + ";component/".Length)).ToLowerInvariant();
        }

        private static HashSet<string> PackedNames(Assembly assembly)
        {
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream("ObbeVia.g.resources")))
            {
                return new HashSet<string>(reader.Cast<DictionaryEntry>().Select(entry => (string)entry.Key));
            }
        }

        // Under Mono the types deriving from WPF classes do not load; the extensions do.
        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(type => type != null);
            }
        }
    }
}
