/*
 * Validation rule for the company name. A blank name passes only while both the details text and
 * the picture path are empty, so a name becomes required as soon as either is filled in. Those two
 * values are read through delegates on each call, so validation sees their current values.
 */
namespace CameraCompanion.Configuration.ContactInformation.Private
{
    using System;
    using Axis.UI.Mvvm.Validation;
    using LOC = Properties.Resources;

    internal class ContactInformationValidator : IValidationRule
    {
        private readonly Func<string> contactInformationDetails;
        private readonly Func<string> pictureName;

        public ContactInformationValidator(Func<string> contactInformationDetails, Func<string> pictureName)
        {
            this.contactInformationDetails = contactInformationDetails;
            this.pictureName = pictureName;
        }

        public string ErrorMessage
        {
            get { return LOC.AddEditContactInformation_NoCompanyName; }
        }

        /// <summary>
        /// Validate
        /// </summary>
        /// <param name="value">We should check valuetype as CompanyName.</param>
        public bool Validate(object value)
        {
            return !string.IsNullOrWhiteSpace((string)value)
                || (string.IsNullOrEmpty(this.contactInformationDetails.Invoke()) && string.IsNullOrEmpty(this.pictureName.Invoke()));
        }
    }
}
