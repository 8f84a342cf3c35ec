/*
 * A marker exception that adds no members. Its three constructors hand the message and inner
 * exception straight to Exception, so catch blocks can filter on this type.
 */
using System;

namespace ZENRATOR
{
    public class InvalidRMXmlFormatException : Exception
    {
        public InvalidRMXmlFormatException()
            : base()
        { }

        public InvalidRMXmlFormatException(string message)
            : base(message)
        { }

        public InvalidRMXmlFormatException(string message, Exception e)
            : base(message, e)
        { }
    }
}
