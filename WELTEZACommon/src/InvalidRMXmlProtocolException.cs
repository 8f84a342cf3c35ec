/*
 * An exception that adds two settable version strings to the standard three constructors. No
 * constructor sets SourceProtocolVersion or CurrentProtocolVersion, so they stay null unless the
 * thrower fills them in.
 */
using System;

namespace ZENRATOR
{
    public class InvalidRMXmlProtocolException : Exception
    {
        public InvalidRMXmlProtocolException()
            : base()
        { }

        public InvalidRMXmlProtocolException(string message)
            : base(message)
        { }

        public InvalidRMXmlProtocolException(string message, Exception e)
            : base(message, e)
        { }

        public string SourceProtocolVersion { get; set; }

        public string CurrentProtocolVersion { get; set; }
    }
}
