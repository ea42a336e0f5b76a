using System.IO;
using Telvonex.Localization.Components.Resources;
using Telvonex.Localization.Components.Translation;
using Xunit;

namespace Telvonex.Localization.Components.Tests
{
    public class ResourceMatcherTests
    {
        [Fact]
        public void TranslationsOfAnEarlierVersionAreMatchedByKey()
        {
            var resxKey = ResourceKeyHelper.CreateTranslationResxKey("App.Strings.resources", "Save");
            var bamlKey = ResourceKeyHelper.CreateTranslationBamlKey("App.g.resources", "main.baml", "Button_1", "System.Windows.Controls.Button", "Content");
            var folder = TempFolder.Create();
            File.WriteAllLines(Path.Combine(folder, "resources.utx"), new[]
            {
                resxKey + "\tSave\tSpeichern",
                bamlKey + "\tOpen\tÖffnen",
                "App.Strings.resources-Removed\tRemoved\tEntfernt",
            });
            var resources = new[]
            {
                new Resource(resxKey, "Save", false),
                new Resource(bamlKey, "Open", true),
                new Resource(ResourceKeyHelper.CreateTranslationResxKey("App.Strings.resources", "Close"), "Close", false),
            };

            var translations = new TranslationFileReader().ImportTranslation(folder).TranslatedResources;
            var valid = new ResourceMatcher().GetValidTranslations(resources, translations);

            Assert.Equal("App.g.resources-main.baml-Button_1:System.Windows.Controls.Button.Content", bamlKey);
            Assert.Equal(new[] { resxKey, bamlKey }, valid.Keys);
            Assert.Equal("Speichern", valid[resxKey].Content);
            Assert.True(valid[bamlKey].IsBaml);
        }
    }
}
