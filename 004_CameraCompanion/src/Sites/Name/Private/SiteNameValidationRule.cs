/*
 * Validation rule for renaming the current site. It makes the same empty, semicolon and uniqueness
 * checks as the create-site rule, except that a name equal to the current site's name is never
 * reported as taken.
 */
namespace CameraCompanion.Sites.Name.Private
{
    using System.Linq;
    using Axis.UI.Mvvm.Validation;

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

            if (!this.IsUniqueSiteName(siteName.Trim()))
            {
                this.ErrorMessage = Properties.Resources.CreateSite_UniqueSiteName;
                return false;
            }

            return true;
        }

        private bool IsUniqueSiteName(string name)
        {
            // Example: with sites "Lobby" (current) and "Gate", "Lobby" passes and "Gate" fails.
            // The comparison is ordinal and case-sensitive on the already trimmed name.
            return this.siteService.Sites.All(site =>
                !string.Equals(name, site.Name)
                || string.Equals(this.siteService.CurrentSite.Name, name));
        }
    }
}
