using System.Linq;

namespace CameraCompanion.Common.UI.ValidationRules
{
    public partial class TextValidator
    {
        /// <summary>
        /// True when the text of the value holds none of the illegal characters; a null value is
        /// empty text.
        /// </summary>
        private static bool ValidateText(object value, string illegalChars)
        {
            var text = value?.ToString() ?? string.Empty;
            return !text.Any(c => (illegalChars ?? string.Empty).IndexOf(c) >= 0);
        }
    }
}
