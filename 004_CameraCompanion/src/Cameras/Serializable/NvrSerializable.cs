/*
 * Serializable snapshot of an internet NVR's serial number, address and port.
 */
namespace CameraCompanion.Cameras.Serializable
{
    using System;

    using Axis.Core.Contracts;

    using Sites.InternetSites.Models;

    [Serializable]
    public class NvrSerializable
    {
        /// <summary>
        /// Serializers such as XmlSerializer need a public parameterless constructor; the
        /// properties are then set one by one.
        /// </summary>
        public NvrSerializable()
        {
        }

        public NvrSerializable(InternetNvr internetNvr)
        {
            Parameter.RequiresNotNull(internetNvr, nameof(internetNvr));
            this.SerialNumber = internetNvr.SerialNumber;
            this.Address = internetNvr.Address;
            this.Port = internetNvr.Port;
        }

        public string SerialNumber { get; set; }

        public string Address { get; set; }

        public uint Port { get; set; }
    }
}
