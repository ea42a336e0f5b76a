/*
 * Contract for converting objects to JSON text and JSON back to typed values.
 */
namespace NorraRia.Common
{
    internal interface IJsonSerializer
    {
        string SerializeObject(object value);
        T DeserializeObject<T>(string json);
    }
}
