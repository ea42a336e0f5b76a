using CameraCompanion.Cameras.Serializable;
using Common.Settings;

namespace CameraCompanion.Nvr
{
    /// <summary>
    /// Setting kept by <c>Settings.NvrList</c>.
    /// </summary>
    internal interface INvrListSetting : IReadWriteSetting<SerializableList<NvrSerializable>>
    {
    }
}
