/*
 * Wraps the OAuth verifier from a sign-in callback, which counts as successful only when the
 * verifier is neither null nor empty.
 */
using System;

namespace CameraCompanion.SignIn.SolmeBex.Private
{
	internal class VerificationResult
    {
        private readonly String verifier;
        public VerificationResult(String verifier)
        {
            this.verifier = verifier;
        }

        public Boolean IsSuccessful => !String.IsNullOrEmpty(verifier);

        public String Verifier => verifier;
    }
}
