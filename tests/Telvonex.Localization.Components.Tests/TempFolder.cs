using System;
using System.IO;

namespace Telvonex.Localization.Components.Tests
{
    internal static class TempFolder
    {
        public static string Create() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "loc-tests", Guid.NewGuid().ToString("N"))).FullName;
    }
}
