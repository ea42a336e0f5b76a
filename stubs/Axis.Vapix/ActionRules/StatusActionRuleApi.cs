// Stand-in for the maker's Axis.Vapix action rule API: names the status (recording/LED) rules use;
// partial so other members can be added in their own files.
namespace Axis.Vapix.ActionRules
{
    public static partial class StatusActionRuleApi
    {
        /// <summary>The storage id a recording action gives for the network share disk.</summary>
        public const string NetworkShareId = "NetworkShare";
    }
}
