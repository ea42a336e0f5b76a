using Axis.Core.Contracts;
using Axis.Core.Logging;
using Axis.Vapix.ActionRules;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace CameraCompanion.Devices.Storage.Private.Configuration.StreamStorage
{
    /// <summary>
    /// The members of StreamStorageActionRulesConfigurationService that its callers use.
    /// </summary>
    internal interface IStreamStorageActionRulesConfigurationService
    {
        Task InstallAsync( Device device, IEnumerable<ActionRule> previousActionRules, StreamStorageInfo storageInformation, bool haveStorage, CancellationToken ct);
    }
}
