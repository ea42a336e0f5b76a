/*
 * Contract for classifying how a bundled add-on version relates to the version of that add-on a
 * device reports as installed.
 */
using System;
using System.Collections.Generic;
using Axis.Vapix.Addon;

namespace CameraCompanion.Devices.Addons
{
    public interface IBundledVersionParser
    {
        BundledVersionStatus GetBundledVersionStatus(string addonId, Version bundledVersion, IEnumerable<Addon> installedAddons);
    }
}
