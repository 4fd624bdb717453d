/*
 * Exception type for TEF errors, with default and message constructors.
 */
using System;

namespace ValnoNex.Exceptions
{
    [Serializable]
    public class TEFException : Exception
    {
        public TEFException() { }
        public TEFException(string message) : base(message) { }
    }
}
