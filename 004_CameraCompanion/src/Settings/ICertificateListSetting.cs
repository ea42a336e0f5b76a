using CameraCompanion.Settings.Models;
using Common.Settings;

namespace CameraCompanion.Settings
{
    /// <summary>
    /// Setting kept by <c>Settings.CertificateInfoList</c>: the site's known device certificates.
    /// </summary>
    internal interface ICertificateListSetting : IReadWriteSetting<SerializableList<CertificateInfoSerializable>>
    {
    }
}
