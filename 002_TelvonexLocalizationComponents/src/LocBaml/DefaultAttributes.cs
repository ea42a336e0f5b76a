/*
 * Supplies the localizability attribute that describes how values of a given key may be localized.
 * Primitive numeric, boolean and char types get fixed attributes, Uri is marked unmodifiable,
 * other value types are unmodifiable with inherited category, and every remaining key gets an
 * Inherit attribute.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace Telvonex.Localization.Components.LocBaml
{
    /// <summary>
    /// Provides the default LocalizabilityAttributes to use for a particular Type
    /// </summary>
    internal static class DefaultAttributes {
        /// <summary>
        /// Each read builds a new instance, so a caller may change the result without affecting
        /// later callers.
        /// </summary>
        internal static LocalizabilityAttribute DefaultAttribute {
            get {
                return new LocalizabilityAttribute(System.Windows.LocalizationCategory.Inherit);
            }
        }

        /// <summary>
        /// The table is rebuilt on every access; the types listed share one unreadable instance,
        /// and Uri has its own unmodifiable instance.
        /// </summary>
        private static Dictionary<object, LocalizabilityAttribute> PreDefinedAttributes {
            get {
                var dict = new Dictionary<object, LocalizabilityAttribute>(32);

                var ure = new LocalizabilityAttribute(LocalizationCategory.None);
                ure.Readability = Readability.Unreadable;

                var umo = new LocalizabilityAttribute(LocalizationCategory.None);
                umo.Modifiability = Modifiability.Unmodifiable;

                dict.Add(typeof(Boolean), ure);
                dict.Add(typeof(Byte), ure);
                dict.Add(typeof(SByte), ure);
                dict.Add(typeof(Char), ure);
                dict.Add(typeof(Decimal), ure);
                dict.Add(typeof(Double), ure);
                dict.Add(typeof(Single), ure);
                dict.Add(typeof(Int32), ure);
                dict.Add(typeof(UInt32), ure);
                dict.Add(typeof(Int64), ure);
                dict.Add(typeof(UInt64), ure);
                dict.Add(typeof(Int16), ure);
                dict.Add(typeof(UInt16), ure);
                dict.Add(typeof(Uri), umo);
                return dict;
            }
        }

        /// <summary>
        /// Lookup order matters: the table is checked first, so Int32 gets the unreadable entry
        /// rather than the general value-type rule below.
        /// </summary>
        internal static LocalizabilityAttribute GetDefaultAttribute(object type) {
            if (PreDefinedAttributes.ContainsKey(type)) {
                var pda = PreDefinedAttributes[type];

                // Copies the shared table entry into a new attribute, so changes to the result
                // never reach the instances held in the table.
                return new LocalizabilityAttribute(pda.Category) { Readability = pda.Readability, Modifiability = pda.Modifiability };
            }

            var csType = type as Type;
            // Covers value types not in the table, such as an enum or DateTime, which become
            // Inherit plus Unmodifiable.
            if (csType != null && csType.IsValueType) {
                return new LocalizabilityAttribute(LocalizationCategory.Inherit) { Modifiability = Modifiability.Unmodifiable };
            }

            // Reached for reference types other than Uri and for keys that are not a Type at all.
            return DefaultAttribute;
        }
    }
}
