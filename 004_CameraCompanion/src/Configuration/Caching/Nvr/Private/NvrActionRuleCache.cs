/*
 * Caches the action rules of each NVR device by serial number. GetAsync reads through the
 * inherited GetCachedValueAsync. This class supplies only the default value and the fetch of fresh
 * rules from the action-rule client wrapper.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Axis.Core.DependencyInjection;
using Axis.Vapix.ActionRules;
using CameraCompanion.Common.Service.Cache;
using CameraCompanion.Devices;
using CameraCompanion.Devices.Nvr;
using CameraCompanion.Wrappers.Vapix.ActionRules;
using System.Collections.Generic;

namespace CameraCompanion.Configuration.Caching.Nvr.Private
{
    [SingleInstance]
    internal sealed class NvrActionRuleCache : NvrCacheBase<IReadOnlyCollection<ActionRule>>, INvrActionRuleCache
    {
        private readonly IActionRuleClientWrapper actionRuleClientWrapper;

        public NvrActionRuleCache(IActionRuleClientWrapper actionRuleClientWrapper, INvrService nvrService, IDeviceSerialLocker deviceSerialLocker, ISimpleTaskCache<string> taskCache)
            : base(nvrService, deviceSerialLocker, taskCache)
        {
            this.actionRuleClientWrapper = actionRuleClientWrapper;
        }

        public Task<IReadOnlyCollection<ActionRule>> GetAsync(string serialNumber)
        {
            return GetCachedValueAsync(serialNumber);
        }

        /// <summary>
        /// Builds a new empty list on every call, so this override never returns null and no list
        /// instance is shared between entries.
        /// </summary>
        protected override IReadOnlyCollection<ActionRule> GetDefaultValue()
        {
            return new List<ActionRule>();
        }

        protected override async Task<IReadOnlyCollection<ActionRule>> RetrieveCacheValueAsync(Device device, CancellationToken ct)
        {
            // The rules are returned as the wrapper lists them, with no filtering or copying, and
            // the cancellation token is passed on unchanged.
            return await actionRuleClientWrapper.ListActionRulesAsync(device, ct);
        }
    }
}
