/*
 * Product-level setting whose value is the Version 2.0, exposed through IAccsFileVersion.
 */
using System;
using CameraCompanion.Sites.Import.Private;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class AccsFileVersion : ProductSetting<Version>, IAccsFileVersion
    {
        public AccsFileVersion() : base(new Version("2.0"))
        {
        }
    }
}
