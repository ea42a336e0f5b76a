/*
 * Abstract base that every camera status type derives from, built on ViewModelBase.
 */
using Axis.UI.Mvvm;

namespace CameraCompanion.Media.Status
{
    internal abstract class CameraStatusBase : ViewModelBase
    {
        protected CameraStatusBase()
        {
        }
    }
}
