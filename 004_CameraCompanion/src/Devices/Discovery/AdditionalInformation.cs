/*
 * Holds the extra details reported for a discovered device: manufacturer, model name, the address
 * of its description document and an address base. All four values are required, are set once in
 * the constructor and cannot be changed from outside the class.
 */
using Axis.Core.Contracts;

namespace CameraCompanion.Devices.Discovery
{
    public class AdditionalInformation
    {
        public AdditionalInformation(string manufacturer, 
                                     string modelName, 
                                     System.Uri deviceDescriptionAddress, 
                                     string addressBase)
        {
            // Each argument is checked before any property is assigned, so an instance with a null
            // field is never produced.
            Parameter.RequiresNotNull(manufacturer);
            Parameter.RequiresNotNull(modelName);
            Parameter.RequiresNotNull(deviceDescriptionAddress);
            Parameter.RequiresNotNull(addressBase);

            Manufacturer = manufacturer;
            ModelName = modelName;
            DeviceDescriptionAddress = deviceDescriptionAddress;
            AddressBase = addressBase;
        }

        public string Manufacturer { get; private set; }

        public string ModelName { get; private set; }

        public System.Uri DeviceDescriptionAddress { get; private set; }

        public string AddressBase { get; private set; }
    }
}
