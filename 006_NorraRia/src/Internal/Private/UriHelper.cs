/*
 * Builds absolute request URIs by escaping each value, formatting it into a path and appending the
 * result to the base address.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using Axis.Core.Contracts;

namespace NorraRia.Internal.Private
{
    internal class UriHelper : IUriHelper
    {
        private readonly IEnvironmentProvider environmentProvider;
        public UriHelper(IEnvironmentProvider environmentProvider)
        {
            this.environmentProvider = environmentProvider;
        }
            
        public Uri BuildEncodedUrl(string pathFormat, params string[] values)
        {
            Parameter.RequiresNotNullOrWhiteSpace(pathFormat);
            // Escaping "a b/c" gives "a%20b%2Fc", so a value cannot add path segments; a null
            // value stays null and formats as empty text.
            var encodedValues = values.Select(v => v == null ? null : Uri.EscapeDataString(v)).ToArray();
            return new Uri(environmentProvider.BaseAddress + string.Format(CultureInfo.InvariantCulture, pathFormat, encodedValues));
        }
    }
}
