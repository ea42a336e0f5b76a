// Stand-in for the maker's Axis.Web cryptography library: a salt handed out by the maker's web
// services (devices hash their notification keys with it).
namespace Axis.Web.Cryptography
{
    using System;

    public class Salt
    {
        public Salt(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new ArgumentException("A salt needs a value.", nameof(value));
            }

            Value = value;
        }

        public string Value { get; }
    }
}
