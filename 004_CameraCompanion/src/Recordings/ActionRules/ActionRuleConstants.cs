/*
 * Holds action rule name prefixes; Motion and Continuous extend the shared Acc prefix, which gives
 * "ACC_Motion" and "ACC_Continuous".
 */
namespace CameraCompanion.Recordings.ActionRules
{
    internal static class ActionRuleConstants
    {
        internal static class Prefix
        {
            public const string Acc = "ACC_";

            public const string Motion = Acc + "Motion";

            public const string Continuous = Acc + "Continuous";
        }
    }
}
