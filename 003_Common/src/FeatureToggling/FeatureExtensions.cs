namespace Common.FeatureToggling
{
    using System.Windows;

    /// <summary>
    /// Extension methods for manipulation of UI elements.
    /// </summary>
    public static class FeatureExtensions
    {
        /// <summary>
        /// Sets the IsFeatureOn attached property.
        /// </summary>
        /// <param name="element">The element to change.</param>
        /// <param name="value">The new value.</param>
        public static void SetIsFeatureOn(DependencyObject element, bool value) =>
            element.SetValue(IsFeatureOnProperty, value);

        /// <summary>
        /// Gets the IsFeatureOn attached property.
        /// </summary>
        /// <param name="element">The element to examine.</param>
        /// <returns>The value of its IsFeatureOn attached property.</returns>
        public static bool GetIsFeatureOn(DependencyObject element) =>
            (bool)element.GetValue(IsFeatureOnProperty);

        /// <summary>
        /// The default value is true, so an element without the attached property stays visible.
        /// Setting it to false collapses the element, which also frees its layout space.
        /// </summary>
        private static void OnIsFeatureOnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast throws if the property is attached to a DependencyObject that is not a
            // UIElement.
            var element = (UIElement)d;
            var isFeatureOn = (bool)e.NewValue;

            element.Visibility = isFeatureOn ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// The dependency property of IsFeatureOn.
        /// </summary>
        public static readonly DependencyProperty IsFeatureOnProperty = DependencyProperty.RegisterAttached(
            "IsFeatureOn",
            typeof(bool),
            typeof(FeatureExtensions),
            new PropertyMetadata(true, OnIsFeatureOnPropertyChanged));
    }
}
