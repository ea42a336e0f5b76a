/*
 * Returns a device's hardware id, falling back to a fixed table for a few models that report none.
 * It throws a protocol exception when neither source gives a value.
 */
using System;
using System.Collections.Generic;
using Axis.Vapix;
using Axis.Vapix.Parameters;

namespace CameraCompanion.Devices.Private
{
    internal static class HardwareIdResolver
    {
        private static readonly Dictionary<string, string> KnownModelsWithMissingHardwareId = new Dictionary<string, string>
        {
            {"ObbeVia Eye L", "803"},
            {"AXIS M3004", "1A0"},
            {"AXIS M3005", "1A7"}
        };

        public static string GetHardwareId(string modelName, string hardwareId)
        {
            if (!string.IsNullOrEmpty(hardwareId))
            {
                return hardwareId;
            }

            // Reached only for a null or empty id; the model name must match a table key exactly,
            // including letter case.
            if (KnownModelsWithMissingHardwareId.TryGetValue(modelName, out hardwareId))
            {
                return hardwareId;
            }

            throw new VapixProtocolException(FormattableString.Invariant($"Missing hardware id for device with modelname={modelName}"));
        }
    }
}
