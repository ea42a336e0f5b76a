/*
 * Validation rule for a new site's name. It rejects empty or whitespace names, names containing a
 * semicolon, and names any existing site already uses. ErrorMessage is set to match the first
 * check that fails.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Axis.UI.Mvvm.Validation;

namespace CameraCompanion.Sites.CreateSite.Private
{
    [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Nonde")]
    internal class SiteNameValidationRule : IValidationRule
    {
        private const string Semicolon = ";";
        private readonly ISiteService siteService;

        public SiteNameValidationRule(ISiteService siteService)
        {
            this.siteService = siteService;
        }

        public string ErrorMessage { get; private set; }

        public bool Validate(object value)
        {
            var siteName = value as string;
            if (string.IsNullOrWhiteSpace(siteName))
            {
                this.ErrorMessage = Properties.Resources.CreateSite_EmptySiteName;
                return false;
            }

            if (siteName.Contains(SiteNameValidationRule.Semicolon))
            {
                this.ErrorMessage = Properties.Resources.CreateSite_SemicolonInSiteName;
                return false;
            }

            // Only the uniqueness check trims: " Lobby " is compared as "Lobby", while the
            // semicolon check sees the untrimmed text.
            if (!this.IsUniqueSiteName(siteName.Trim()))
            {
                this.ErrorMessage = Properties.Resources.CreateSite_UniqueSiteName;
                return false;
            }

            return true;
        }

        private bool IsUniqueSiteName(string name)
        {
            // The comparison is ordinal and case-sensitive, so "lobby" does not clash with
            // "Lobby".
            return !this.siteService.Sites.Any(site => site.Name.Equals(name));
        }
    }
}
