/*
 * Lists the outcomes of an ACAP upgrade attempt, separating failures on incompatible local and
 * remote cameras from failures on compatible ones.
 */
namespace CameraCompanion.RemoteAccess.Installation.Acap
{
    internal enum AcapUpgradeStatus
    {
        NoNeedToUpgrade,
        UpgradedSuccessfully,
        ClientUpgradeNeeded,
        FailedToUpgradeIncompatibleLocalCamera,
        FailedToUpgradeIncompatibleRemoteCamera,
        FailedToUpgradeCompatibleCamera,
        UnknownAcapCompatibility
    }
}
