using System.Linq;
using System.Reflection;
using CameraCompanion.Properties;
using Xunit;

namespace ObbeVia.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Every string the designer names is found in the embedded Resources.resx, in the
        /// language-neutral English the program starts with.
        /// </summary>
        [Fact]
        public void EveryDesignerStringIsEmbedded()
        {
            var missing = typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string) && p.GetValue(null) == null)
                .Select(p => p.Name)
                .ToList();

            Assert.Empty(missing);
            Assert.Equal("Product version number: {0}", Resources.About_ProductVersionNumber);
        }
    }
}
