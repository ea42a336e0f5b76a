namespace Common.Localization
{
    using System;
    using System.Globalization;

    /// <summary>
    /// A user interface language the program is installed with. Two languages are equal when their
    /// culture codes are; they sort by their native names, as shown in the language menu.
    /// </summary>
    public sealed class Language : IEquatable<Language>, IComparable<Language>, IComparable
    {
        public Language(string code)
        {
            var culture = CultureInfo.GetCultureInfo(code);
            Code = culture.Name;
            Name = culture.NativeName;
            EnglishName = culture.EnglishName;
        }

        /// <summary>Gets the culture code, for example "en" or "sv-SE".</summary>
        public string Code { get; }

        /// <summary>Gets the name of the language in itself.</summary>
        public string Name { get; }

        /// <summary>Gets the English name of the language.</summary>
        public string EnglishName { get; }

        public static bool operator ==(Language left, Language right) => Equals(left, right);

        public static bool operator !=(Language left, Language right) => !Equals(left, right);

        public bool Equals(Language other) => other != null && string.Equals(Code, other.Code, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as Language);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Code);

        public int CompareTo(Language other) => other == null ? 1 : string.Compare(Name, other.Name, StringComparison.CurrentCulture);

        public int CompareTo(object obj) => CompareTo(obj as Language);

        public override string ToString() => Name;
    }
}
