/*
 * Wraps an unsigned mask number in a small value type that converts implicitly to and from uint
 * and to int, and prints it with the invariant culture so the text never depends on the user's
 * locale.
 */
namespace CameraCompanion.Cameras.ImageSettings.Private.Groups.PrivacyMask
{
    using System.Globalization;

    struct MaskIndex
    {
        readonly uint maskIndex;

        /// <summary>
        /// The constructor is private, so values come only from the uint conversion or
        /// default(MaskIndex), which holds 0.
        /// </summary>
        MaskIndex(uint maskIndex)
        {
            this.maskIndex = maskIndex;
        }

        public static implicit operator uint(MaskIndex index)
        {
            return index.maskIndex;
        }

        public static implicit operator int(MaskIndex index)
        {
            // The unchecked cast keeps the bits, so 4294967295 becomes -1 rather than throwing.
            return unchecked((int)index.maskIndex);
        }

        public static implicit operator MaskIndex(uint integer)
        {
            return new MaskIndex(integer);
        }

        public override string ToString()
        {
            return maskIndex.ToString(CultureInfo.InvariantCulture);
        }
    }
}
