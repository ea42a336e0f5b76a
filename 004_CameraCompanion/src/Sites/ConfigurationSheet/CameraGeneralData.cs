/*
 * Read-only bundle of a camera's general settings (DHCP, model, firmware, audio, IPv6 and HTTPS
 * status) plus when they were fetched. Nothing is validated, so the strings may be null.
 */
using System;
using CameraCompanion.Devices.Https;
using CameraCompanion.Devices.Ipv6;
using CameraCompanion.Media.Audio.Configuration;

namespace CameraCompanion.Sites.ConfigurationSheet
{
    public class CameraGeneralData
    {
        public CameraGeneralData(bool dhcpEnabled, string modelName, string firmwareVersion, CameraAudioStatus audioStatus, 
             Ipv6Status ipv6Status, HttpsStatus httpsStatus, DateTime? dataRetrievalTimestamp)
        {
            DhcpEnabled = dhcpEnabled;
            ModelName = modelName;
            FirmwareVersion = firmwareVersion;
            AudioStatus = audioStatus;
            Ipv6Status = ipv6Status;
            HttpsStatus = httpsStatus;
            DataRetrievalTimestamp = dataRetrievalTimestamp;
        }

        public bool DhcpEnabled { get; }
        public string ModelName { get; }
        public string FirmwareVersion { get; }
        public CameraAudioStatus AudioStatus { get; }
        public Ipv6Status Ipv6Status { get; }
        public HttpsStatus HttpsStatus { get; }
        /// <summary>
        /// Null when no retrieval time was supplied, so readers must handle the missing value.
        /// </summary>
        public DateTime? DataRetrievalTimestamp { get; }
    }
}
