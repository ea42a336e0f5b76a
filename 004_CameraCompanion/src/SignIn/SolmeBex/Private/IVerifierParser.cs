/*
 * Parses a URI into a VerificationResult.
 */
using System;

namespace CameraCompanion.SignIn.SolmeBex.Private {
    internal interface IVerifierParser {
        VerificationResult Parse(Uri uri);
    }
}
