using System;
using System.Collections.Generic;

namespace CameraCompanion.Sites.InternetSites.Private
{
    /// <summary>
    /// The cloud refused to add a site because one with the same name exists; carries the cloud's site list.
    /// </summary>
    internal class ExistingSiteException : Exception
    {
        public ExistingSiteException(IEnumerable<Site> existingSites)
            : base("A site with the same name already exists.")
        {
            this.ExistingSites = existingSites;
        }

        public IEnumerable<Site> ExistingSites { get; }
    }
}
