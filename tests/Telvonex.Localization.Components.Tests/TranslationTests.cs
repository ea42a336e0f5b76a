using System.IO;
using System.Linq;
using Telvonex.Localization.Components.Translation;
using Xunit;

namespace Telvonex.Localization.Components.Tests
{
    public class TranslationTests
    {
        [Fact]
        public void TranslationFileOfEachLanguageFolderIsRead()
        {
            var root = TempFolder.Create();
            Directory.CreateDirectory(Path.Combine(root, "de-DE"));
            File.WriteAllLines(Path.Combine(root, "de-DE", "resources.utx"), new[]
            {
                "Strings.resources-Save\tSave\tSpeichern",
                "Strings.resources-Save\tSave\tSichern",
                "Strings.resources-Open\tOpen\t ",
                "no tabs",
            });

            var languages = new LanguageSelector(new DirectoryHelper()).GetLanguages(root, "**").ToList();
            var result = new TranslationFileReader().ImportTranslation(Path.Combine(root, languages.Single()));

            Assert.Equal(new[] { "de-DE" }, languages);
            Assert.Equal("Speichern", result.TranslatedResources.Single().Value.Translation);
            Assert.Equal(1, result.DuplicateCount);
            Assert.Equal(2, result.ErrorCount);
            Assert.Equal(
                Path.Combine(root, "Product", "JSON", "English_US", "Portuguese_Brazil"),
                LanguageServerFolderNameConverter.GetJsonFolderName("pt-BR", "Product", root));
        }

        [Fact]
        public void ARowWithoutOriginalTextIsCountedAsFaultyAndTheImportGoesOn()
        {
            var folder = TempFolder.Create();
            File.WriteAllLines(Path.Combine(folder, "resources.utx"), new[]
            {
                "Strings.resources-Empty\t\tLeer",
                "Strings.resources-Save\tSave\tSpeichern",
            });

            var result = new TranslationFileReader().ImportTranslation(folder);

            Assert.Equal("Speichern", result.TranslatedResources.Single().Value.Translation);
            Assert.Equal(1, result.ErrorCount);
        }

        [Fact]
        public void TranslateReturnsNullWhenASourceFileIsMissing()
        {
            var root = TempFolder.Create();
            var service = new TranslationService(new DirectoryHelper(), new LanguageSelector(new DirectoryHelper()), new LogFolderService());

            Assert.Null(service.Translate("de-DE", new[] { Path.Combine(root, "Missing.dll") }, root, Path.Combine(root, "out")));
        }
    }
}
