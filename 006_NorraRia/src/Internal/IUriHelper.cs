using System;
using System.Diagnostics.CodeAnalysis;

namespace NorraRia.Internal
{
    /// <summary>
    ///     Used for building uri from path constants and values
    /// </summary>
    public interface IUriHelper
    {
        /// <summary>
        ///     Escapes all unicode characters in input and creates a URI object.
        /// </summary>
        /// <param name="pathFormat">The path to use as the base, {0}, {1} etc should denote inputs</param>
        /// <param name="values">The values to insert into the path</param>
        /// <returns>Uri out of the path and values</returns>
        Uri BuildEncodedUrl(string pathFormat, params string[] values);
    }
}
