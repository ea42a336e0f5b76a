/*
 * Turns a URI into a verification result for sign-in.
 */
using System;
using System.Net.Http;
using System.Web;

namespace CameraCompanion.SignIn.Private
{
    internal interface IVerifierParser
    {
        VerificationResult Parse(Uri uri);
    }
}
