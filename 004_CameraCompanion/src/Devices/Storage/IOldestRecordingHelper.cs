/*
 * Turns an optional oldest-recording time into a string; the parameter may be null.
 */
using System;

namespace CameraCompanion.Devices.Storage
{
	internal interface IOldestRecordingHelper
	{
		string GetOldestRecordingString(DateTime? oldestRecording);
	}
}
