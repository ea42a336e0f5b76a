using Axis.Core.Contracts;
using System.Collections.Generic;

namespace CameraCompanion.Devices.Storage.NetworkStorage.OneClickNas.Api.Private
{
    /// <summary>
    /// Json-Parameter-Object.
    /// </summary>
    internal class JsonParamItem
    {
        /// <summary>
        /// Konstructor.
        /// </summary>
        /// <param name="name">Parameter name.</param>
        /// <param name="paramValue">Parameter value.</param>
        public JsonParamItem(string name, object paramValue)
        {
            // Name must hold visible text; null, empty or blank names are rejected.
            Parameter.RequiresNotNullOrWhiteSpace(name, nameof(name));
            Parameter.RequiresNotNull(paramValue, nameof(paramValue));

            this.Name = name;
            this.ParamValue = paramValue;
            // Exactly one of ParamValue and ArrayParamValue is set; the other stays null, so a
            // null ArrayParamValue marks a single-valued parameter.
            this.ArrayParamValue = null;
        }

        /// <summary>
        /// Konstructor.
        /// </summary>
        /// <param name="name">Parameter name.</param>
        /// <param name="arrayParamValue">Array parameter value.</param>
        public JsonParamItem(string name, IEnumerable<object> arrayParamValue)
        {
            Parameter.RequiresNotNullOrWhiteSpace(name, nameof(name));
            Parameter.RequiresNotNull(arrayParamValue, nameof(arrayParamValue));

            this.Name = name;
            // Cleared so that a non-null ArrayParamValue marks a list-valued parameter.
            this.ParamValue = null;
            this.ArrayParamValue = arrayParamValue;
        }

        /// <summary>
        /// Konstructor.
        /// </summary>
        /// <param name="arrayParamValue">Array parameter value.</param>
        public JsonParamItem(IEnumerable<JsonParamItem> arrayParamValue)
        {
            // This overload checks no name, and Name stays null, so the item is an unnamed group
            // of nested JsonParamItem objects held as ArrayParamValue.
            Parameter.RequiresNotNull(arrayParamValue, nameof(arrayParamValue));

            this.ParamValue = null;
            this.ArrayParamValue = arrayParamValue;
        }

        /// <summary>
        /// Parameter name
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Parameter value.
        /// </summary>
        public object ParamValue { get; private set; }

        /// <summary>
        /// Parameter value array.
        /// </summary>
        public IEnumerable<object> ArrayParamValue { get; private set; }
    }
}
