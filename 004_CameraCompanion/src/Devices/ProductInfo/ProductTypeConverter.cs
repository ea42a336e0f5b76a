using Newtonsoft.Json;
using System;

namespace CameraCompanion.Devices.ProductInfo
{
    /// <summary>
    /// Converter the product type <see cref="ProductType"/>
    /// </summary>
    public class ProductTypeConverter : JsonConverter
    {
        /// <inheritdoc/>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Read-only converter: serializing a ProductType through it throws.
            throw new NotImplementedException();
        }

        /// <inheritdoc/>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // When no ProdType is defined, return as Camera to avoid crash
            return ProductTypeParser.Parse(reader.Value as string);
        }

        /// <inheritdoc/>
        public override bool CanConvert(Type objectType)
        {
            // Conversion is claimed only for a string target type.
            return objectType == typeof(string);
        }
    }
}
