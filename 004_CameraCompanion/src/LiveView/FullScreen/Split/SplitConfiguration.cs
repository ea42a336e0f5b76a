using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using CameraCompanion.Cameras;
using Common.Settings;

namespace CameraCompanion.LiveView.FullScreen.Split
{
    /// <summary>
    /// The cameras of one full screen split layout (rows x columns) in slot order, as it is written
    /// to the settings file.
    /// </summary>
    [Serializable]
    [XmlRoot("SplitConfiguration")]
    public class SplitConfiguration
    {
        /// <summary>
        /// Parameterless constructor required by XmlSerializer.
        /// </summary>
        public SplitConfiguration()
        {
            CameraIds = new SerializableList<Guid>();
        }

        public SplitConfiguration(IEnumerable<CameraId> cameraIds, uint rows, uint columns)
        {
            CameraIds = new SerializableList<Guid>(cameraIds.Select(id => Guid.Parse(id.ToString())));
            Rows = rows;
            Columns = columns;
        }

        [XmlElement("CameraIds")]
        public SerializableList<Guid> CameraIds { get; set; }

        [XmlElement("Rows")]
        public uint Rows { get; set; }

        [XmlElement("Columns")]
        public uint Columns { get; set; }
    }
}
