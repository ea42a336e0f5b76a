using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup.Localizer;

namespace Telvonex.Localization.Components.LocBaml
{
    /// <summary>
    /// Tells the BamlLocalizer how localizable the classes and properties in a BAML are, read from
    /// their [Localizability] attributes through reflection, with <see cref="DefaultAttributes"/>
    /// where a type has none. Types are looked up in the assemblies loaded in this domain (the
    /// source file and WPF), loading an assembly by name when it is not loaded yet.
    /// </summary>
    internal class BamlLocalizabilityByReflection : BamlLocalizabilityResolver
    {
        /// <summary>
        /// Inline elements and the tags they get in formatted text, e.g. Hyperlink as "a".
        /// </summary>
        private static readonly Dictionary<string, string> FormattingTags = new Dictionary<string, string>
        {
            { "System.Windows.Documents.Bold", "b" },
            { "System.Windows.Documents.Hyperlink", "a" },
            { "System.Windows.Documents.Inline", "in" },
            { "System.Windows.Documents.Italic", "i" },
            { "System.Windows.Documents.SmallCaps", "small" },
            { "System.Windows.Documents.Subscript", "sub" },
            { "System.Windows.Documents.Superscript", "sup" },
            { "System.Windows.Documents.Underline", "u" },
        };

        private static readonly string[] WellKnownAssemblies = { "PresentationFramework", "PresentationCore", "WindowsBase" };

        private readonly Dictionary<string, Type> typeCache = new Dictionary<string, Type>();

        public override ElementLocalizability GetElementLocalizability(string assembly, string className)
        {
            var localizability = new ElementLocalizability();
            var type = GetType(assembly, className);
            if (type != null)
            {
                localizability.Attribute = GetLocalizabilityFromType(type);
            }

            string tag;
            if (FormattingTags.TryGetValue(className, out tag))
            {
                localizability.FormattingTag = tag;
            }

            return localizability;
        }

        public override LocalizabilityAttribute GetPropertyLocalizability(string assembly, string className, string property)
        {
            var type = GetType(assembly, className);
            if (type == null)
            {
                return null;
            }

            // A CLR property first, then an attached property through its <Name>Property field;
            // without an attribute on either, the property's type decides.
            var clrProperty = type.GetProperty(property);
            var attribute = clrProperty?.GetCustomAttribute<LocalizabilityAttribute>(true);
            var propertyType = clrProperty?.PropertyType;
            if (attribute == null)
            {
                var field = type.GetField(property + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.FlattenHierarchy);
                var dependencyProperty = field?.GetValue(null) as DependencyProperty;
                if (dependencyProperty != null)
                {
                    attribute = field.GetCustomAttribute<LocalizabilityAttribute>(true);
                    propertyType = propertyType ?? dependencyProperty.PropertyType;
                }
            }

            return attribute ?? GetLocalizabilityFromType(propertyType);
        }

        public override string ResolveFormattingTagToClass(string formattingTag)
        {
            return FormattingTags.Where(pair => pair.Value == formattingTag).Select(pair => pair.Key).FirstOrDefault();
        }

        public override string ResolveAssemblyFromClass(string className)
        {
            var assembly = WellKnownAssemblies.Select(name => LoadAssembly(name, typeof(BamlLocalizer).Assembly.GetName()))
                .Concat(AppDomain.CurrentDomain.GetAssemblies())
                .FirstOrDefault(a => a != null && a.GetType(className) != null);
            return assembly?.GetName().FullName;
        }

        private static LocalizabilityAttribute GetLocalizabilityFromType(Type type)
        {
            if (type == null)
            {
                return null;
            }

            return type.GetCustomAttribute<LocalizabilityAttribute>(true) ?? DefaultAttributes.GetDefaultAttribute(type);
        }

        private static Assembly LoadAssembly(string shortName, AssemblyName compatibleName)
        {
            // Well-known WPF assemblies are loaded with the version and key of the loaded
            // PresentationFramework.
            compatibleName.Name = shortName;
            return LoadAssembly(compatibleName.FullName);
        }

        private static Assembly LoadAssembly(string assemblyName)
        {
            var shortName = new AssemblyName(assemblyName).Name;
            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == shortName);
            if (loaded != null)
            {
                return loaded;
            }

            try
            {
                return Assembly.Load(assemblyName);
            }
            catch (Exception e) when (e is System.IO.IOException || e is BadImageFormatException)
            {
                return null;
            }
        }

        private Type GetType(string assemblyName, string className)
        {
            var key = assemblyName + ":" + className;
            Type type;
            if (!typeCache.TryGetValue(key, out type))
            {
                type = LoadAssembly(assemblyName)?.GetType(className);
                typeCache[key] = type;
            }

            return type;
        }
    }
}
