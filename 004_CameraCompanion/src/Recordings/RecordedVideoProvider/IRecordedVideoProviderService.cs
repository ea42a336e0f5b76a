/*
 * Disposable store of rvp serial numbers keyed by serial number, plus device lookup by serial
 * number.
 */
using CameraCompanion.Devices;
using System;

namespace CameraCompanion.Recordings.RecordedVideoProvider
{
    internal interface IRecordedVideoProviderService : IDisposable
    {
		Device GetDevice(string serialNumber);

        string Get(string serialNumber);
        void AddOrUpdate(string serialNumber, string rvpSerialNumber);
    }
}
