/*
 * A member-less exception type. Its constructors mirror Exception's and forward the message and
 * inner exception without change.
 */
using System;

namespace ZENRATOR
{
    public class NullRequestXmlException : Exception
    {
        public NullRequestXmlException()
            : base()
        { }

        public NullRequestXmlException(string message)
            : base(message)
        { }

        public NullRequestXmlException(string message, Exception e)
            : base(message, e)
        { }
    }
}
