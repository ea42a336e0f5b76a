namespace Common.Settings
{
    using Axis.Core.DependencyInjection;

    /// <summary>
    /// Interface for a customizable setting in software.
    /// </summary>
    /// <typeparam name="T">Value of setting.</typeparam>
    [SingleInstance]
    public interface IProductSetting<out T>
    {
        /// <summary>
        /// Gets the current value of setting.
        /// </summary>
        T Value { get; }
    }
}
