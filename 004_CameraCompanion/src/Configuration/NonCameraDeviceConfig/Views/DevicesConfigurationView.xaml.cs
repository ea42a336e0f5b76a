namespace CameraCompanion.Configuration.NonCameraDeviceConfig.Views
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// The devices configuration view.
    /// </summary>
    public partial class DevicesConfigurationView
    {
        /// <summary>
        /// Registered once per type, not per view, so creating many views adds no extra handlers.
        /// </summary>
        static DevicesConfigurationView()
        {
            // The trailing true makes this run even for events already marked handled, resetting
            // Handled so wheel scrolling keeps bubbling past any ListView to outer scroll
            // containers.
            EventManager.RegisterClassHandler(
                typeof(ListView),
                UIElement.MouseWheelEvent,
                new MouseWheelEventHandler((s, args) => args.Handled = false),
                true);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DevicesConfigurationView"/> class.
        /// </summary>
        public DevicesConfigurationView()
        {
            // Loads the markup: the tool bar and the TouchSafeListView named List.
            this.InitializeComponent();
        }
    }
}
