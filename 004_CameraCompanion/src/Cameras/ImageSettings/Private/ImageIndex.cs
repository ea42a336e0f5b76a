/*
 * Wraps an unsigned image index that converts implicitly from uint and to int, and prints in the
 * invariant culture so its text does not depend on the user's locale.
 */
using System.Globalization;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    internal struct ImageIndex
    {
        private readonly uint imageIndex;

        private ImageIndex(uint imageIndex)
        {
            this.imageIndex = imageIndex;
        }

        public static implicit operator int(ImageIndex index)
        {
            // The unchecked cast turns values above int.MaxValue into negative ints.
            return (int)index.imageIndex;
        }

        public static implicit operator ImageIndex(uint integer)
        {
            return new ImageIndex(integer);
        }

        public override string ToString()
        {
            return imageIndex.ToString(CultureInfo.InvariantCulture);
        }
    }
}
