/*
 * A readable string setting that also exposes its value as a DateTime.
 */
using System;
using Common.Settings;

namespace CameraCompanion.Settings;

internal interface ISecureRemoteAccessDiscontinuedSetting : IReadSetting<string>
{
    DateTime ValueAsDateTime { get; }
}
