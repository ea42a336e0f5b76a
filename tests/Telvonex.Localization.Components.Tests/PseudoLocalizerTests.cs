using Telvonex.Localization.Components.PseudoLocalizer;
using Telvonex.Localization.Components.Resources;
using Xunit;

namespace Telvonex.Localization.Components.Tests
{
    public class PseudoLocalizerTests
    {
        [Fact]
        public void ResourcesOfAPseudoLanguageAreTranslatedToPaddedPseudoText()
        {
            var service = new PseudoLocalizerService();

            var translations = service.AutoTranslate(new[]
            {
                new Resource("Strings.resources-Save", "Save", false),
                new Resource("Strings.resources-Saved", "<b>{0}</b> saved", false),
            });

            Assert.True(service.IsPseudoLanguage(PseudoLocalizingConstants.Mirrored));
            Assert.False(service.IsPseudoLanguage("QPS-PLOC"));
            Assert.Equal("[++++++Ŝävę++++++]", translations["Strings.resources-Save"].Translation);
            // Markup and placeholders are kept as they are.
            Assert.Equal("[++<b>{0}</b> şävęđ++]", translations["Strings.resources-Saved"].Translation);
        }
    }
}
