/*
 * Names common width-to-height ratios; Unknown is the first member, so default(AspectRatio) is
 * Unknown.
 */
namespace CameraCompanion.Media.StreamProfiles
{
    public enum AspectRatio
    {
        Unknown,
        FourByThree,
        FiveByFour,
        SixteenByNine,
        SixteenByTen,
        EightByThree,
        ThreeByFour,
        OneByOne
    }
}
