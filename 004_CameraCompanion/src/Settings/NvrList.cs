/*
 * Site-level setting holding a serializable list of NVR entries, initialised with an empty list.
 */
using CameraCompanion.Cameras.Serializable;
using CameraCompanion.Nvr;
using Common.Settings;

namespace CameraCompanion.Settings
{
    internal class NvrList : ApplicationSiteSetting<SerializableList<NvrSerializable>>, INvrListSetting
    {
        public NvrList() : base(new SerializableList<NvrSerializable>())
        {
        }
    }
}
