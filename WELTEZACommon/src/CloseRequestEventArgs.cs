/*
 * Holds the nullable dialog result of a close request, set once when it is built inside this
 * assembly.
 */
using System;
using System.Security.Principal;

namespace ZENRATOR
{
    public class CloseRequestEventArgs : EventArgs
    {
        internal CloseRequestEventArgs(bool? result)
        {
            this.Result = result;
        }

        public bool? Result { get; private set; }
    }
}
