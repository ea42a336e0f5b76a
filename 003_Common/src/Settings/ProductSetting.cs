namespace Common.Settings
{
    /// <summary>
    /// Product settings are compiled into the code in stead of being read from external settings-files. 
    /// Product settings are settings that are predefined for the specific product compilation.
    /// </summary>
    /// <typeparam name="T">
    /// Generic type of setting.
    /// </typeparam>
    public class ProductSetting<T> : IProductSetting<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProductSetting{T}"/> class.
        /// </summary>
        /// <param name="defaultValue">
        /// The value. 
        /// </param>
        public ProductSetting(T defaultValue)
        {
            // The value is fixed at construction and is never read from or written to any settings
            // file.
            this.Value = defaultValue;
        }

        /// <summary>
        /// Gets the value of the settings. 
        /// </summary>
        public T Value { get; private set; }
    }
}
