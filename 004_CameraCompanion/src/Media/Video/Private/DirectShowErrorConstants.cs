/*
 * HRESULT codes stored as unsigned integers, which VideoExceptionHandler compares against
 * AxisVideoException.HR to turn known video failures into specific error states.
 */
namespace CameraCompanion.Media.Video.Private
{
	internal static class DirectShowErrorConstants
	{
		internal static readonly uint ComponentMissing = 0x80040154;
		internal static readonly uint DDrawCapsNotSuitable = 0x80040273;
		internal static readonly uint CannotLoadSourceFilter = 0x80040241;
		internal static readonly uint ModuleNotFound = 0x8007007e;
		internal static readonly uint NoAudioHardware = 0x80040256;
		internal static readonly uint OutOfMemory = 0x8007000e;
		internal static readonly uint D3D9NotAvailable = 0x8876086a;
	}
}
