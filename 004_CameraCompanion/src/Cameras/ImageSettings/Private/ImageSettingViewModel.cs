/*
 * Holds one camera image setting's value for the UI and sends value changes to the camera. When
 * the Value setter gets a different value that passes any registered validators, it builds the
 * setting's name/value collection, adds a bound setting's collection if one is set, and hands both
 * to the changed handler with a callback that restores the previous value. The constructor's first
 * assignment and SetValueWithNoChangeTracking both store a value without sending it. Validators
 * only take effect once RegisterValueValidators has been called.
 */
using Axis.Core.Contracts;
using Axis.UI.Mvvm;
using Axis.UI.Mvvm.Validation;
using CameraCompanion.Cameras.ImageSettings.Private.SettingTypes;
using System.Collections.Specialized;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace CameraCompanion.Cameras.ImageSettings.Private
{
    /// <summary>
    /// T is the concrete setting that turns a TU value into camera parameters; TU is the type the
    /// UI binds to.
    /// </summary>
    internal abstract class ImageSettingViewModel<T, TU> : ViewModelBase, ISupportable, IImageSettingViewModel<TU>, IBindableImageSettingViewModel
        where T : ImageSetting<TU>
    {
        private readonly IImageSettingsChangedHandler imageSettingsChangedHandler;
        private readonly T imageSetting;
        private readonly bool changingRequiresVideoReload;

        /// <summary>
        /// Stays false during the constructor's first Value assignment, so the value read from the
        /// camera is not sent back to it.
        /// </summary>
        private readonly bool valueHasBeenInitialized = false;
        private bool hasRegisteredValueValidator = false;

        private IBindableImageSettingViewModel bindableImageSetting = null;

        protected ImageSettingViewModel(ImageSettingViewModelParameter<T, TU> parameter)
        {
            parameter.RequiresNotNull(nameof(parameter));

            this.imageSettingsChangedHandler = parameter.ImageSettingsChangedHandler;
            this.imageSetting = parameter.ImageSetting;
            this.changingRequiresVideoReload = parameter.ChangingRequiresVideoReload;

            // Value has to be assigned after this.imageSettingsChangedHandler is assigned
            Value = imageSetting.Value;
            valueHasBeenInitialized = true;

            Name = parameter.Name;
            IsSupported = imageSetting.IsSupported;
        }

        public string Name { get; }
        public bool IsSupported { get; }

        public TU Value
        {
            get => Get<TU>();

            set
            {
                // Read before Set so an unchanged value can be detected and the revert callback
                // has a value to restore.
                TU oldValue = Value;
                Set(value);

                // Demand that Value has been initialized to avoid null reference,
                // don't update when Value is changed by handler, only by GUI,
                // and don't update when new value is not valid
                if (valueHasBeenInitialized && !Equals(oldValue, value) && IsValueValid)
                {
                    var settings = GetCurrentSettingCollection();
                    if (bindableImageSetting != null)
                    {
                        // The bound setting's current value goes to the camera together with this one.
                        settings.Add(bindableImageSetting.GetCurrentSettingCollection());
                    }

                    // On failure the handler puts the old value back without sending it again.
                    imageSettingsChangedHandler.HandleImageSettingsChangedAsync(settings, changingRequiresVideoReload,
                        () => SetValueWithNoChangeTracking(oldValue)).FailOnFaulted();
                }
            }
        }

        private bool IsValueValid
        {
            // Without registered validators every value counts as valid.
            get => !hasRegisteredValueValidator || IsValid(() => Value);
        }

        public void RegisterValueValidators(
            System.Func<bool> canValidate,
            params IValidationRule[] validationRules)
        {
            RegisterValidators(() => Value, canValidate, validationRules);

            hasRegisteredValueValidator = true;
        }

        public void BindAdditionalImageSetting(IBindableImageSettingViewModel setting)
        {
            bindableImageSetting = setting;
        }

        public void SetValueWithNoChangeTracking(object value)
        {
            // Calls Set directly rather than the Value setter, so nothing is sent; value must be a
            // TU or the cast throws.
            Set((TU)value, nameof(Value));
        }

        public NameValueCollection GetCurrentSettingCollection()
        {
            return imageSetting.GetSettingsCollection(Value);
        }
    }
}
