/*
 * Dialog view model that turns the stored contact details text into a WPF TextBlock for display
 * and opens links through the shell. The contact information parser turns the details text into
 * XAML, which is then loaded as a TextBlock; a XAML parse failure shows a localized error message
 * instead. Links raise LinkCommand with the link text as the parameter. This dialog offers no
 * help.
 */
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Xml;
using Axis.Core.Logging;
using Axis.UI.Mvvm;
using Common.OS;

namespace CameraCompanion.Configuration.ContactInformation.Private
{
    using System;

    internal class ContactInformationDetailsViewModel : ExtendedDialogViewModelBase, IContactInformationDetailsViewModel
    {
        private readonly IContactInformationParser contactInformationParser;
        private readonly IShell shell;

        private readonly string contactInformationDetailsText;

        public ContactInformationDetailsViewModel(string contactInformationDetailsText, IContactInformationParser contactInformationParser, IShell shell)
        {
            this.shell = shell;
            this.contactInformationParser = contactInformationParser;
            this.contactInformationDetailsText = contactInformationDetailsText;
            LinkCommand = new RelayCommandAsync(LaunchLinkAsync);
        }

        public ICommand LinkCommand { get; private set; }

        /// <summary>
        /// Builds a new TextBlock on every read, so each evaluation parses the text again; blank
        /// text gives an empty TextBlock without calling the parser.
        /// </summary>
        public TextBlock ContactInformationDetailsTextBlock
        {
            get
            {
                if (string.IsNullOrWhiteSpace(contactInformationDetailsText))
                {
                    return new TextBlock();
                }

                try
                {
                    return CreateTextBlock(contactInformationParser.ParseDetails(contactInformationDetailsText));
                }
                catch (XamlParseException e)
                {
                    Log.Warn("Unable to show contact information: {0}", e);
                }

                // Only XamlParseException falls back to this message; other exceptions from the
                // parser or the loader propagate to the reader of the property.
                return new TextBlock() { Text = Properties.Resources.ContactInformationParseFailure };
            }
        }

        /// <summary>
        /// Collapsed pairs with ShowHelp throwing NotSupportedException: this dialog has no help to
        /// show.
        /// </summary>
        public override Visibility HelpVisibility
        {
            get { return Visibility.Collapsed; }
        }

        protected override void ShowHelp()
        {
            throw new NotSupportedException();
        }

        private static TextBlock CreateTextBlock(string xaml)
        {
            // Once the XmlTextReader exists it owns the StringReader and closes it on disposal, so
            // the local is cleared. The finally closes the StringReader only if the XmlTextReader
            // constructor throws.
            StringReader stringReader = null;

            try
            {
                stringReader = new StringReader(xaml);
                using (var xmlReader = new XmlTextReader(stringReader))
                {
                    stringReader = null;
                    // The cast requires the root element of the loaded XAML to be a TextBlock.
                    return (TextBlock)XamlReader.Load(xmlReader);
                }
            }
            finally
            {
                if (stringReader != null)
                {
                    stringReader.Close();
                }
            }
        }

        private async Task LaunchLinkAsync(object parameter)
        {
            // Non-string parameters, including null, are ignored; the link text is handed to the
            // shell with no arguments and a normal window style.
            var linkText = parameter as string;
            if (linkText == null)
            {
                return;
            }

            await shell.StartAsync(linkText, "", ProcessWindowStyle.Normal);
        }
    }
}
