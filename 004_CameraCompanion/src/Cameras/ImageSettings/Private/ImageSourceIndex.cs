/*
 * Wraps a uint image source index, with implicit conversions to and from uint and to int. The int
 * conversion is checked, so a value above int.MaxValue throws OverflowException. ToString formats
 * the number with the invariant culture.
 */
using System.Globalization;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal struct ImageSourceIndex
    {
        private readonly uint imageSourceIndex;

        private ImageSourceIndex(uint imageSourceIndex)
        {
            this.imageSourceIndex = imageSourceIndex;
        }

        public static implicit operator int(ImageSourceIndex index)
        {
            return checked((int)index.imageSourceIndex);
        }

        public static implicit operator uint(ImageSourceIndex index)
        {
            return index.imageSourceIndex;
        }

        public static implicit operator ImageSourceIndex(uint integer)
        {
            return new ImageSourceIndex(integer);
        }

        public override string ToString()
        {
            return imageSourceIndex.ToString(CultureInfo.InvariantCulture);
        }
    }
}
