/*
 * Wraps one reflected property as a Json.NET value provider. SetValue writes straight to the
 * property, so only the read path changes values.
 */
using System;
using System.Reflection;

using Newtonsoft.Json.Serialization;

namespace NorraRia.Common.Private
{
    internal class EmptyStringToNullValueProvider : IValueProvider
    {
        /*
         * Converts empty string values to null values when writing json.
         */

        private readonly PropertyInfo propertyInfo;

        public EmptyStringToNullValueProvider(PropertyInfo propertyInfo)
        {
            this.propertyInfo = propertyInfo;
        }

        public object GetValue(object target)
        {
            object result = propertyInfo.GetValue(target);

            // The type check guards the cast, so only string properties change. An empty string ""
            // becomes null, but whitespace such as " " is kept.
            if (propertyInfo.PropertyType == typeof(String) && string.IsNullOrEmpty((string)result))
            {
                result = null;
            }

            return result;
        }

        public void SetValue(object target, object value)
        {
            propertyInfo.SetValue(target, value);
        }
    }
}
