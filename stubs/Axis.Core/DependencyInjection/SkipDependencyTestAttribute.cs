// Stand-in for the maker's Axis.Core dependency injection attributes: marks a type that the maker's
// dependency test leaves out, with the reason.
namespace Axis.Core.DependencyInjection
{
    using System;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, Inherited = false)]
    public sealed class SkipDependencyTestAttribute : Attribute
    {
        public SkipDependencyTestAttribute(string reason)
        {
            Reason = reason;
        }

        public string Reason { get; }
    }
}
