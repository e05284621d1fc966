// Stands in for the LSA authentication package client: the error of a failed call into it.
using System;

namespace Melvator.AuthLite.CSALnetClient
{
    public class LsaOperationException : Exception
    {
        public LsaOperationException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
