/*
 * A plain Exception subclass with the three usual constructors, each passing its message and inner
 * exception on unchanged.
 */
using System;

namespace ZENRATOR
{
    public class InvalidContentTypeException : Exception
    {
        public InvalidContentTypeException() : base() { }
        public InvalidContentTypeException(string message) : base(message) { }
        public InvalidContentTypeException(string message, Exception innerException) : base(message, innerException) { }
    }
}
