/*
 * Holds the settings of one motion detection window as twelve settable properties and compares
 * instances by value across all of them. Windows built separately with equal settings therefore
 * match under ==, Equals and in hashed collections. The parameterless constructor leaves the
 * strings null and the numbers zero.
 */
using System;

namespace CameraCompanion.Recordings.MotionDetection.Vmd1
{
    public class MotionDetectionWindow : IEquatable<MotionDetectionWindow>
    {
        public MotionDetectionWindow()
        {
        }

        public MotionDetectionWindow(
            string id,
            string group,
            string name,
            bool isExclude,
            int objectSize,
            int history,
            int sensitivity,
            int left,
            int right,
            int top,
            int bottom,
            int imageSource)
        {
            Id = id;
            Group = group;
            Name = name;
            IsExclude = isExclude;
            ObjectSize = objectSize;
            History = history;
            Sensitivity = sensitivity;
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
            ImageSource = imageSource;
        }

        public string Id { get; set; }
        public string Group { get; set; }
        public string Name { get; set; }
        public bool IsExclude { get; set; }
        public int ObjectSize { get; set; }
        public int History { get; set; }
        public int Sensitivity { get; set; }
        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
        public int ImageSource { get; set; }

        /// <summary>
        /// Static object.Equals gives true for two nulls and false when only one side is null.
        /// Otherwise it calls the virtual Equals(object) on left.
        /// </summary>
        public static bool operator ==(MotionDetectionWindow left, MotionDetectionWindow right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(MotionDetectionWindow left, MotionDetectionWindow right)
        {
            return !Equals(left, right);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // An exact type match is required, so an instance of a derived type never equals a
            // plain window, even with identical values.
            if (obj.GetType() != typeof(MotionDetectionWindow))
            {
                return false;
            }

            return Equals((MotionDetectionWindow)obj);
        }

        public bool Equals(MotionDetectionWindow other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Strings go through static object.Equals, so two null values match and non-null ones
            // compare by string value.
            return Equals(other.Id, Id)
                   && Equals(other.Group, Group)
                   && Equals(other.Name, Name)
                   && other.IsExclude.Equals(IsExclude)
                   && other.ObjectSize == ObjectSize
                   && other.History == History
                   && other.Sensitivity == Sensitivity
                   && other.Left == Left
                   && other.Right == Right
                   && other.Top == Top
                   && other.Bottom == Bottom
                   && other.ImageSource == ImageSource;
        }

        /// <summary>
        /// Mixes every property by multiplying by 397 and then XOR-ing, and overflow wraps inside
        /// unchecked. Null strings count as 0, so a window with all strings null and all numbers
        /// zero hashes to 0. Because every property is settable and feeds the hash, changing one
        /// while the window is a key in a dictionary or set makes it unfindable.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Id?.GetHashCode() ?? 0;
                hashCode = (hashCode * 397) ^ (Group?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ (Name?.GetHashCode() ?? 0);
                hashCode = (hashCode * 397) ^ IsExclude.GetHashCode();
                hashCode = (hashCode * 397) ^ ObjectSize;
                hashCode = (hashCode * 397) ^ History;
                hashCode = (hashCode * 397) ^ Sensitivity;
                hashCode = (hashCode * 397) ^ Left;
                hashCode = (hashCode * 397) ^ Right;
                hashCode = (hashCode * 397) ^ Top;
                hashCode = (hashCode * 397) ^ Bottom;
                hashCode = (hashCode * 397) ^ ImageSource;
                return hashCode;
            }
        }
    }
}
