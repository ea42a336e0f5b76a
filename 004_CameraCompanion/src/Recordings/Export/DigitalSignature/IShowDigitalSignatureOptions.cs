using Common.Settings;

namespace CameraCompanion.Recordings.Export.DigitalSignature
{
    /// <summary>
    /// Setting kept by <c>Settings.ShowDigitalSignatureOptions</c>.
    /// </summary>
    internal interface IShowDigitalSignatureOptions : IReadWriteSetting<bool>
    {
    }
}
