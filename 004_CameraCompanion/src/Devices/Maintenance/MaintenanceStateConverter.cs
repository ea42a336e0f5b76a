/*
 * Multi-binding converter that turns a maintenance operation and its state into the status text
 * shown on the maintenance page, choosing running and failure messages per operation.
 */
namespace CameraCompanion.Devices.Maintenance
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Common.UI.Converters;
    using Properties;

    internal class MaintenanceStateConverter : OneWayMultiValueConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Expects values[0] to be the operation and values[1] the state. With fewer values or
            // values of other types it returns Binding.DoNothing, so the target keeps its current
            // value.
            if (values.Length > 1 && values[0] is MaintenanceOperation operation && values[1] is MaintenanceState state)
            {
                switch (state)
                {
                    case MaintenanceState.Error:
                        // A failure names the operation when it is known, and falls back to a
                        // generic failure text otherwise.
                        switch (operation)
                        {
                            case MaintenanceOperation.Restore:
                                return Resources.MaintenanceControlViewModel_RestoreFailed;
                            case MaintenanceOperation.FactoryDefault:
                                return Resources.MaintenanceControlViewModel_DefaultFailed;
                            default:
                                return Resources.MaintenanceControlViewModel_OperationFailed;
                        }

                    case MaintenanceState.Successful:
                        // The success text is the same for every operation.
                        return Resources.MaintenanceControlViewModel_Success;

                    case MaintenanceState.Running:
                        switch (operation)
                        {
                            case MaintenanceOperation.Restore:
                                return Resources.MaintenanceControlViewModel_Restore;
                            case MaintenanceOperation.FactoryDefault:
                                return Resources.MaintenanceControlViewModel_FactoryDefault;
                            // While running, an unrecognised operation shows no text, unlike
                            // Error, which has a generic fallback.
                            default:
                                return string.Empty;
                        }

                    default:
                        // Any other state shows empty text.
                        return string.Empty;
                }
            }

            return Binding.DoNothing;
        }
    }
}
