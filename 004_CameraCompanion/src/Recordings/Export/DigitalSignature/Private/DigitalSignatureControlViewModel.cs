/*
 * Exposes an injected show-digital-signature-options flag to bindings: ShowDigitalSignatureOptions
 * reads and writes that object's Value and holds no copy of its own.
 */
namespace CameraCompanion.Recordings.Export.DigitalSignature.Private
{
    using Axis.UI.Mvvm;

    internal class DigitalSignatureControlViewModel : ViewModelBase
    {
        public DigitalSignatureControlViewModel(IShowDigitalSignatureOptions showDigitalSignatureOptions)
        {
            this.showDigitalSignatureOptions = showDigitalSignatureOptions;
        }

        public bool ShowDigitalSignatureOptions
        {
            get => this.showDigitalSignatureOptions.Value;
            set => this.showDigitalSignatureOptions.Value = value;
        }

        private readonly IShowDigitalSignatureOptions showDigitalSignatureOptions;
    }
}
