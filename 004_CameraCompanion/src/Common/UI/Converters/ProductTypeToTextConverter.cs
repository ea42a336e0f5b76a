/*
 * Chooses the restore-dialog description for a product type.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CameraCompanion.Devices.ProductInfo;
using CameraCompanion.Properties;

namespace CameraCompanion.Common.UI.Converters
{
    class ProductTypeToTextConverter : OneWayValueConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only PritaRo gets the recorder text; every other product type shows the camera
            // description.
            if (value is ProductType)
            {
                ProductType productType = (ProductType)value;

                if(productType == ProductType.PritaRo)
                {
                    return Resources.RestoreDeviceDialog_RecorderDescription;
                }
                else
                {
                    return Resources.RestoreDeviceDialog_CameraDescription;
                }
            }

            // Null or any value that is not a ProductType leaves the target's current text
            // unchanged.
            return Binding.DoNothing;
        }
    }
}
