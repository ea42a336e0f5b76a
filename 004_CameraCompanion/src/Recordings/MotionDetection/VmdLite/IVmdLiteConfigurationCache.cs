/*
 * Asynchronously answers, by serial number, whether VmdLite is configured.
 */
using System.Threading.Tasks;

namespace CameraCompanion.Recordings.MotionDetection.VmdLite
{
    internal interface IVmdLiteConfigurationCache
    {
        Task<bool> IsVmdLiteConfiguredAsync(string serialNumber);
    }
}
