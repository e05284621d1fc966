/*
 * Declares the NTLM exception types. NtlmException carries a message and an optional inner
 * exception. NtlmValidationException derives from it, so one catch of NtlmException also takes
 * validation failures.
 */
using System;
using System.Security.Principal;

namespace Melvator.AuthLite.SSPI
{
    internal class NtlmException : Exception
    {
        public NtlmException() : base() {}
        public NtlmException(string message)
            : base(message)
        { }
        public NtlmException(string message, Exception inner)
            : base(message, inner)
        { }
    }

    internal class NtlmValidationException : NtlmException
    {
        public NtlmValidationException() : base() { }
        public NtlmValidationException(string message)
            : base(message)
        { }
        public NtlmValidationException(string message, Exception inner)
            : base(message, inner)
        { }
    }
}
