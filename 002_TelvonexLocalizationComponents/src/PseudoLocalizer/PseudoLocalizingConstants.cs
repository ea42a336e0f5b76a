/*
 * Holds the only two codes IsPseudoLanguage accepts as pseudo languages; comparison is exact, so
 * other casings do not match.
 */
namespace Telvonex.Localization.Components.PseudoLocalizer
{
    public static class PseudoLocalizingConstants
    {
        public const string Base = "qps-ploc";
        public const string Mirrored = "qps-plocm";
    }
}
