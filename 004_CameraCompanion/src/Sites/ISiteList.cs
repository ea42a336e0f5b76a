/*
 * Holds the site list as a settable value.
 */
using System.Collections.Generic;

namespace CameraCompanion.Sites {
    public interface ISiteList {
        IList<Site> Value { get; set; }
    }
}
