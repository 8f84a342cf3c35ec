/*
 * Exists only as a distinct type to throw and catch. Each of the three constructors passes its
 * message and inner exception through to Exception.
 */
using System;

namespace ZENRATOR
{
    public class NullContractNameException : Exception
    {
        public NullContractNameException()
            : base()
        { }

        public NullContractNameException(string message)
            : base(message)
        { }

        public NullContractNameException(string message, Exception e)
            : base(message, e)
        { }
    }
}
