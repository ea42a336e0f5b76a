using System;

namespace CameraCompanion.ApplicationWindow.Menu.ProductUpdates.Private
{
    internal interface IProductVersionParser
    {
        bool TryParseProductVersion(string filePath, out Version version);
    }
}
