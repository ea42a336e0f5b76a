/*
 * Code-behind for a panel of yes and no buttons. It registers bool dependency properties for
 * enabling the yes button, showing each button and focusing the no button, plus an ICommand for
 * the yes action, and each one has a CLR wrapper. The two content-template properties are
 * different: they read and write ContentTemplate directly on the named YesButton and NoButton
 * elements. That means they are plain CLR properties, which cannot be binding targets, and they
 * depend on those elements already existing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CameraCompanion.Common.UI.Controls
{
    /// <summary>
    /// Interaction logic for YesNoButtonPanelControl.xaml
    /// </summary>
    internal partial class YesNoButtonPanelControl : UserControl
    {
        /// <summary>
        /// Defaults to true, so the yes button starts enabled until a caller or binding sets it to
        /// false.
        /// </summary>
        public static readonly DependencyProperty IsYesEnabledProperty =
            DependencyProperty.Register(
                "IsYesEnabled",
                typeof(bool),
                typeof(YesNoButtonPanelControl),
                new PropertyMetadata(true));

        public static readonly DependencyProperty IsNoVisibleProperty =
            DependencyProperty.Register(
                "IsNoVisible",
                typeof(bool),
                typeof(YesNoButtonPanelControl),
                new PropertyMetadata(true));

        public static readonly DependencyProperty IsYesVisibleProperty =
            DependencyProperty.Register(
                "IsYesVisible",
                typeof(bool),
                typeof(YesNoButtonPanelControl),
                new PropertyMetadata(true));

        /// <summary>
        /// Defaults to false, unlike the enable and visibility flags, which all default to true.
        /// </summary>
        public static readonly DependencyProperty IsNoButtonFocusedProperty =
            DependencyProperty.Register(
                "IsNoButtonFocused",
                typeof(bool),
                typeof(YesNoButtonPanelControl),
                new PropertyMetadata(false));

        /// <summary>
        /// Registered without metadata, so the command is null until a caller assigns one.
        /// </summary>
        public static readonly DependencyProperty YesCommandProperty =
            DependencyProperty.Register(
                "YesCommand",
                typeof(ICommand),
                typeof(YesNoButtonPanelControl));

        public YesNoButtonPanelControl()
        {
            // Must run before NoButtonContentTemplate or YesButtonContentTemplate is touched,
            // because those properties use the button fields that this call fills in.
            InitializeComponent();
        }

        public bool IsYesVisible
        {
            get => (bool)GetValue(IsYesVisibleProperty);
            set => SetValue(IsYesVisibleProperty, value);
        }

        public bool IsNoButtonFocused
        {
            get => (bool)GetValue(IsNoButtonFocusedProperty);
            set => SetValue(IsNoButtonFocusedProperty, value);
        }

        public DataTemplate NoButtonContentTemplate
        {
            // ContentTemplateProperty resolves to the field inherited from ContentControl, and
            // here it is applied to NoButton rather than to the panel itself.
            get => (DataTemplate)NoButton.GetValue(ContentTemplateProperty);
            set => NoButton.SetValue(ContentTemplateProperty, value);
        }

        public DataTemplate YesButtonContentTemplate
        {
            get => (DataTemplate)YesButton.GetValue(ContentTemplateProperty);
            set => YesButton.SetValue(ContentTemplateProperty, value);
        }

        public bool IsYesEnabled
        {
            get => (bool)GetValue(IsYesEnabledProperty);
            set => SetValue(IsYesEnabledProperty, value);
        }

        public bool IsNoVisible
        {
            get => (bool)GetValue(IsNoVisibleProperty);
            set => SetValue(IsNoVisibleProperty, value);
        }

        public ICommand YesCommand
        {
            get => (ICommand)GetValue(YesCommandProperty);
            set => SetValue(YesCommandProperty, value);
        }

    }
}
