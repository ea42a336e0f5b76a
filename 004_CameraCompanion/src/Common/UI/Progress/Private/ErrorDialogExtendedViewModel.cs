using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using Common.Extensions;
using CameraCompanion.Devices;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Properties;

namespace CameraCompanion.Common.UI.Progress.Private
{
    /// <summary>
    /// View model for the error dialog that lists failed devices grouped by device type.
    /// </summary>
    internal class ErrorDialogExtendedViewModel : ExtendedDialogViewModelBase, IErrorDialogExtendedViewModel
    {
        /// <summary>
        /// Gets the service used to find product types.
        /// </summary>
        private readonly ISiteDeviceInfoService productTypeService;

        /// <summary>
        /// Initializes a new instance of the <see cref="ErrorDialogExtendedViewModel"/> class.
        /// </summary>
        /// <param name="productTypeService">
        /// Service used to find product types.
        /// </param>
        /// <param name="devicesWithError">
        /// List of the devices with error.
        /// </param>
        public ErrorDialogExtendedViewModel(
            ISiteDeviceInfoService productTypeService,
            IEnumerable<Device> devicesWithError,
            bool allDevicesFailed = false)
        {
            // An empty list is accepted here and produces no groups, unlike ErrorDialogViewModel,
            // which rejects it.
            Parameter.RequiresNotNull(devicesWithError);

            this.productTypeService = productTypeService;
            this.AllDevicesFailed = allDevicesFailed;
            // Grouping runs once, in the constructor, so productTypeService must be non-null by
            // this point.
            this.DevicesWithError = GroupDevicesByProductType(devicesWithError);
        }

        /// <summary>
        /// Gets the list of devices with error.
        /// </summary>
        public IReadOnlyList<IDeviceGroupViewModel> DevicesWithError { get; }

        /// <summary>
        /// Gets a value indicating if all devices have failed.
        /// </summary>
        public bool AllDevicesFailed { get; }

        /// <summary>
        /// Gets the warning text.
        /// </summary>
        public string WarningText
        {
            get { return AllDevicesFailed ? Resources.ErrorDialogExViewModel_AllDevicesFailed : Resources.ErrorDialogExViewModel_SomeDevicesFailed; }
        }

        /// <inheritdoc />
        public override Visibility HelpVisibility => Visibility.Collapsed;

        /// <inheritdoc />
        protected override void ShowHelp()
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// Groups the devices by product type.
        /// </summary>
        /// <param name="devicesWithError">
        /// List of the devices with error.
        /// </param>
        /// <returns>A list of devices with error and their product type.</returns>
        private IReadOnlyList<IDeviceGroupViewModel> GroupDevicesByProductType(
            IEnumerable<Device> devicesWithError)
        {
            // Maps each product type to the names of its failed devices, in the order they are
            // found.
            var devicesByProductType = new Dictionary<ProductType, IList<string>>();

            foreach (var device in devicesWithError)
            {
                IEnumerable<SiteDeviceInfo> siteDeviceInfo;
                // The result of the lookup is ignored, so the out value must be a non-null
                // sequence even when the lookup fails; otherwise the loop below throws.
                this.productTypeService.TryGetSiteDeviceInfo(device.SerialNumber, out siteDeviceInfo);
                // A single serial number can yield several entries, and each entry adds its own
                // name.
                foreach (var individualDeviceInfo in siteDeviceInfo)
                {
                    if (!devicesByProductType.ContainsKey(individualDeviceInfo.ProductType))
                    {
                        devicesByProductType.Add(individualDeviceInfo.ProductType, new List<string>() { individualDeviceInfo.Name });
                    }
                    else
                    {
                        devicesByProductType[individualDeviceInfo.ProductType].Add(individualDeviceInfo.Name);
                    }
                }
            }

            // Recorders always come first, in at most one group; every other product type becomes
            // its own camera group. For example, one recorder plus two camera types gives three
            // groups, and the recorder group is the first.
            var deviceGroups = new List<IDeviceGroupViewModel>();
            deviceGroups.AddRange(
                devicesByProductType.Where(d => d.Key == ProductType.PritaRo)
                    .Select(d => new NvrGroupViewModel(d.Value)));
            deviceGroups.AddRange(
                devicesByProductType.Where(d => d.Key != ProductType.PritaRo)
                    .Select(d => new CameraGroupViewModel(d.Value)));

            return deviceGroups.ToReadOnlyList();
        }
    }
}
