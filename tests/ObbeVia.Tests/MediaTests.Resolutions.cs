using CameraCompanion.Media.StreamProfiles.Resolutions;
using CameraCompanion.Media.StreamProfiles.Resolutions.Private;
using Xunit;

public class MediaResolutionTests
{
    [Fact]
    public void BestResolutionKeepsTheTargetShapeBeforeThePixelCount()
    {
        var service = new DesiredResolutionService();
        var offered = new[] { new Resolution(640, 480), new Resolution(1280, 720), new Resolution(1920, 1080), new Resolution(1600, 1200) };

        // 640x480 is nearest in pixels to 1024x576, but only the 16:9 ones count.
        Assert.Equal(new Resolution(1280, 720), service.CalculateBestResolution(offered, new Resolution(1024, 576)));
        // No 4:3 match among these: the closest pixel count of all wins.
        Assert.Equal(new Resolution(1280, 720), service.CalculateBestResolution(new[] { new Resolution(1280, 720), new Resolution(1920, 1080) }, new Resolution(1024, 768)));
    }
}
