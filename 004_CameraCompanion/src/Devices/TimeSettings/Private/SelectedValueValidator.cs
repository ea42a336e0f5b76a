/*
 * Validation rule for one of two mutually exclusive options. It passes when its own bound flag is
 * true or when the delegate reports the other option as selected. It fails, setting ErrorMessage
 * from resources, only when both are false.
 */
using System;
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Properties;

namespace CameraCompanion.Devices.TimeSettings.Private
{
    internal class SelectedValueValidator : IValidationRule
    {
        private readonly Func<bool> isOtherOptionSelected;

        public SelectedValueValidator(Func<bool> isOtherOptionSelected)
        {
            this.isOtherOptionSelected = isOtherOptionSelected;
        }

        public string ErrorMessage { get; private set; }

        /// <summary>
        /// value is unboxed to bool, so the bound property must be a boolean. With both options
        /// false, Validate(false) returns false.
        /// </summary>
        public bool Validate(object value)
        {
            if ((bool)value)
            {
                return true;
            }

            if (!isOtherOptionSelected.Invoke())
            {
                ErrorMessage = Resources.SelectedValueValidator_ErrorMessage;
                return false;
            }

            return true;
        }
    }
}
