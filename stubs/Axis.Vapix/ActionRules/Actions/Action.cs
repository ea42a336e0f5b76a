// Stand-in for the maker's Axis.Vapix.ActionRules API: the action part of an action rule.
namespace Axis.Vapix.ActionRules.Actions
{
    public abstract partial class Action
    {
        protected Action(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>The device template the action is made from.</summary>
        public abstract string Template { get; }

        /// <summary>True for the actions that record video.</summary>
        public virtual bool IsRecording => false;
    }
}
