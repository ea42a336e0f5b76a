// Stand-in for the maker's Axis.Core container attributes: marks a class that gets a new instance for
// each dependent (the container's default for scanned types, so nothing more is needed).
namespace Axis.Core.Ioc
{
    using System;

    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public sealed class RegisterAsInstancePerDependencyAttribute : Attribute
    {
    }
}
