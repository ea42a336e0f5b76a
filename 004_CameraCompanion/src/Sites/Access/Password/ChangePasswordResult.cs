/*
 * Pairs a camera with the outcome of the password change on its device; both values are set only
 * by the constructor.
 */
using CameraCompanion.Cameras;

namespace CameraCompanion.Sites.Access.Password
{
    public class ChangePasswordResult
    {
        public ChangePasswordResult(Camera camera, ChangePasswordResultType resultType)
        {
            Camera = camera;
            ResultType = resultType;
        }

        public ChangePasswordResultType ResultType { get; private set; }

        public Camera Camera { get; private set; }
    }
}
