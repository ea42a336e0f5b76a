/*
 * Carries the serial number, rejected when null or whitespace, and the parent cancellation token a
 * checker thread is linked to.
 */
using System.Threading;
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.DeviceConnection.Private
{
    internal class CheckerThreadParameters
    {
        public CheckerThreadParameters(string serialNumber, CancellationToken ct)
        {
            Parameter.RequiresNotNullOrWhiteSpace(serialNumber);
            SerialNumber = serialNumber;
            Ct = ct;
        }

        public string SerialNumber { get; }

        public CancellationToken Ct { get; }
    }
}
