namespace Common.FeatureToggling
{
    using System;

    /// <summary>
    /// Interface for a feature toggle description builder.
    /// </summary>
    public interface IFeatureTogglesDescriptionBuilder
    {
        /// <summary>
        /// Gets a feature toggles description from a type.
        /// </summary>
        /// <param name="type">The feature toggles type.</param>
        /// <returns>A feature toggles description.</returns>
        string GetFeatureTogglesDescription(Type type);
    }
}
