namespace CameraCompanion.Sites.Private
{
    /// <summary>
    /// The camera limit of a site comes from its setting (16).
    /// </summary>
    internal class CamerasPerSiteLimitService : ICamerasPerSiteLimitService
    {
        private readonly ICameraLimitSetting cameraLimitSetting;

        public CamerasPerSiteLimitService(ICameraLimitSetting cameraLimitSetting)
        {
            this.cameraLimitSetting = cameraLimitSetting;
        }

        public int DefaultCameraLimit => cameraLimitSetting.Value;

        public bool CameraLimitReached(int cameraNumber)
        {
            return cameraNumber >= DefaultCameraLimit;
        }

        public bool CameraLimitExceeded(int cameraNumber)
        {
            return cameraNumber > DefaultCameraLimit;
        }
    }
}
