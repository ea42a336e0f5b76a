using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Axis.Core.Contracts;
using Telvonex.Localization.Components.Resources;
using Telvonex.Localization.Components.Translation;

namespace Telvonex.Localization.Components.PseudoLocalizer
{
    /// <summary>
    /// Service to assist with pseudo localizing languages during the localization process
    /// </summary>
    public class PseudoLocalizerService : IPseudoLocalizerService
    {
        /// <summary>
        /// The padding character used to pad the rendered pseudo text
        /// </summary>
        private const string Padding = "+";

        /// <summary>
        /// The threshold to differentiate between long and short text when deciding how much pseudo text to render
        /// </summary>
        private const int LongTextLengthThreshold = 10;

        /// <summary>
        /// Check if the language is a pseudo language.
        /// Specifically, "qps-ploc" and "qps-plocm" are the reserved pseudo language codes.
        /// </summary>
        /// <param name="languageCode">The language code to check.</param>
        /// <returns>A value indicating whether the language is a pseudo language.</returns>
        public bool IsPseudoLanguage(string languageCode)
        {
            // Ordinal, case-sensitive match, so "QPS-PLOC" is not treated as pseudo; null simply
            // returns false.
            return languageCode == PseudoLocalizingConstants.Base || languageCode == PseudoLocalizingConstants.Mirrored;
        }

        /// <summary>
        /// Implementation of auto translating the given resources by generating pseudo translations.
        /// </summary>
        /// <param name="resources">Resources to translate.</param>
        /// <returns>Translations for each resource keyed by resource key.</returns>
        public IDictionary<string, TranslatableResource> AutoTranslate(IEnumerable<Resource> resources)
        {
            // Null entries inside the sequence are not checked and would fail when their Key is
            // read.
            Parameter.RequiresNotNull(resources, nameof(resources));
            
            var translations = new Dictionary<string, TranslatableResource>();

            // Resources sharing a key overwrite each other, so the last one wins.
            foreach (var re in resources)
            {
                var translation = new TranslatableResource(re.Key, re.Content, ConvertToPseudo(re.Content),
                    LocalizationConstants.NewTranslation, null, "text");
                // Indexer assignment, not Add, so a duplicate key never throws.
                translations[re.Key] = translation;
            }

            return translations;
        }

        /// <summary>
        /// Implementation of converting the given text to pseudo text.
        /// </summary>
        /// <param name="englishText">The text to convert to pseudo text.</param>
        /// <returns>The converted pseudo text.</returns>
        public string ConvertToPseudo(string englishText)
        {
            Parameter.RequiresNotNull(englishText, nameof(englishText));

            // Empty text gives a pseudo length of 0, and padding still produces "[++]".
            var textLength = englishText.Length;

            // Render more or less pseudo text based on the length of the original text.
            // If we don't do this, we will get lots of errors in the UI because we don't have enough space to display the text.
            var pseudoLength = textLength < LongTextLengthThreshold ? textLength * 4 : (int) (textLength * 1.3);
            // The capacity is only a hint; the builder grows past it once brackets and padding are
            // added.
            var stringBuilder = new StringBuilder("[", pseudoLength);

            var inSubstitution = false;
            var inHTML = false;

            foreach (var currChar in englishText)
            {
                switch (currChar)
                {
                    case '{':
                        // The flag is set before appending, so the '{' itself and everything up to
                        // '}' are copied unchanged and placeholders stay usable.
                        inSubstitution = true;
                        break;
                    case '}':
                        // The closing '}' is appended through ConvertCharToPseudo, which leaves it
                        // unchanged. Braces are not counted, so nesting ends at the first '}' and
                        // an unclosed '{' leaves the rest of the text untranslated.
                        inSubstitution = false;
                        break;
                    case '<':
                        // Markup tags are kept verbatim in the same way, from '<' through '>'.
                        inHTML = true;
                        break;
                    case '>':
                        inHTML = false;
                        break;
                }

                if (inSubstitution || inHTML)
                {
                    stringBuilder.Append(currChar);
                }
                else
                {
                    stringBuilder.Append(ConvertCharToPseudo(currChar));
                }
            }

            stringBuilder.Append("]");

            // Padding must come after the closing bracket so that the second insert can sit just
            // before ']'.
            AddPadding(pseudoLength, textLength, stringBuilder);

            var result = stringBuilder.ToString();

            return result;
        }

        /// <summary>
        /// Converts the character to a <see cref="PseudoLocalizingConstants.Base"/> assembly pseudo character.
        /// </summary>
        /// <param name="currChar">The character to convert.</param>
        /// <returns>The converted character.</returns>
        private static char ConvertCharToPseudo(char currChar)
        {
            switch (currChar)
            {
                case 'A':
                    return 'Å';
                case 'B':
                    return 'ß';
                case 'C':
                    return 'C';
                case 'D':
                    return 'Đ';
                case 'E':
                    return 'Ē';
                case 'F':
                    return 'F';
                case 'G':
                    return 'Ğ';
                case 'H':
                    return 'Ħ';
                case 'I':
                    return 'Ĩ';
                case 'J':
                    return 'Ĵ';
                case 'K':
                    return 'Ķ';
                case 'L':
                    return 'Ŀ';
                case 'M':
                    return 'M';
                case 'N':
                    return 'Ń';
                case 'O':
                    return 'Ø';
                case 'P':
                    return 'P';
                case 'Q':
                    return 'Q';
                case 'R':
                    return 'Ŗ';
                case 'S':
                    return 'Ŝ';
                case 'T':
                    return 'Ŧ';
                case 'U':
                    return 'Ů';
                case 'V':
                    return 'V';
                case 'W':
                    return 'Ŵ';
                case 'X':
                    return 'X';
                case 'Y':
                    return 'Ÿ';
                case 'Z':
                    return 'Ż';
                case 'a':
                    return 'ä';
                case 'b':
                    return 'þ';
                case 'c':
                    return 'č';
                case 'd':
                    return 'đ';
                case 'e':
                    return 'ę';
                case 'f':
                    return 'ƒ';
                case 'g':
                    return 'ģ';
                case 'h':
                    return 'ĥ';
                case 'i':
                    return 'į';
                case 'j':
                    return 'ĵ';
                case 'k':
                    return 'ĸ';
                case 'l':
                    return 'ľ';
                case 'm':
                    return 'm';
                case 'n':
                    return 'n';
                case 'o':
                    return 'ő';
                case 'p':
                    return 'p';
                case 'q':
                    return 'q';
                case 'r':
                    return 'ř';
                case 's':
                    return 'ş';
                case 't':
                    return 'ŧ';
                case 'u':
                    return 'ū';
                case 'v':
                    return 'v';
                case 'w':
                    return 'ŵ';
                case 'x':
                    return 'χ';
                case 'y':
                    return 'y';
                case 'z':
                    return 'ž';
                default:
                    // Digits, punctuation and non-ASCII characters pass through unchanged.
                    return currChar;
            }
        }

        /// <summary>
        /// Adds padding to the string builder by inserting the <see cref="Padding"/> character.
        /// </summary>
        /// <param name="pseudoLength">The length to render the pseudo text.</param>
        /// <param name="textLength">The original text length.</param>
        /// <param name="stringBuilder">The string builder to add padding to.</param>
        private static void AddPadding(int pseudoLength, int textLength, StringBuilder stringBuilder)
        {
            // Always add some padding (of at least 2).
            var numPadding = Math.Max(2, (pseudoLength - textLength) / Padding.Length);
            // The first half goes right after "[". For example, "Save" (4 chars) has pseudoLength
            // 16, so numPadding is 12 and there are 6 pluses per side: "[++++++Ŝävę++++++]".
            stringBuilder.Insert(1, Padding, numPadding / 2);
            // For long text, 20 chars gives pseudoLength 26, so numPadding is 6 and there are 3
            // pluses per side. An odd count such as 3 (from 10 chars) loses one, leaving 1 per
            // side.
            stringBuilder.Insert(stringBuilder.Length - 1, Padding, numPadding / 2);
        }
    }
}
