/*
 * An Exception subclass with no added state. All three constructors forward directly to the
 * matching base constructor.
 */
using System;

namespace ZENRATOR
{
    public class NullActionXmlException : Exception
    {
        public NullActionXmlException()
            : base()
        { }

        public NullActionXmlException(string message)
            : base(message)
        { }

        public NullActionXmlException(string message, Exception e)
            : base(message, e)
        { }
    }
}
