/*
 * Holds one parsed question: the decoded name split on underscores, the raw two-byte type and
 * class, and Length, the number of packet bytes it used, which BonjourParser sums to find where
 * the records start. The name, type and class must be non-null.
 */
namespace CameraCompanion.Devices.Discovery.Private.Bonjour.Private
{
    using System.Collections.Generic;
    using Axis.Core.Contracts;

    internal class Question
    {
        public Question(IReadOnlyCollection<string> name, byte[] type, byte[] className, int length)
        {
            Parameter.RequiresNotNull(name);
            Parameter.RequiresNotNull(type);
            Parameter.RequiresNotNull(className);
            Name = name; 
            Type = type;
            ClassName = className;
            Length = length;
        }

        public IReadOnlyCollection<string> Name { get; }

        public byte[] Type { get; }

        public byte[] ClassName { get; }

        public int Length { get; }
    }
}
