/*
 * Flag values for the allowed protocols; HttpAndHttps combines both bits, giving 3.
 */
using System;

namespace CameraCompanion.SecurityMode;

[Flags]
public enum SecurityModePolicies
{
    Http = 1,
    Https = 2,
    HttpAndHttps = Http | Https
}
