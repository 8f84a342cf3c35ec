/*
 * A message hub keyed by string. Register stores weak references to colleagues under each message
 * name, so being registered does not keep a colleague alive. NotifyColleagues calls
 * MessageNotification on each live colleague listed under the message and removes dead entries as
 * it goes. Unregister finds the entry whose target is the same object and removes it. All access
 * to the multi-dictionary goes through one lock, so notification callbacks run while that lock is
 * held.
 */
using System.Collections.Generic;

namespace ZENRATOR
{
    /// <summary>
    /// Mediator between colleagues
    /// </summary>
    public class Mediator
    {
        /// <summary>
        /// C# locks are re-entrant on the same thread. That lets Unregister call GetWeakReference
        /// under the lock, and lets a colleague register or unregister from inside its notification
        /// without deadlocking.
        /// </summary>
        private object _internalListAccessLocker = new object();
        private MultiDictionary<string, System.WeakReference> internalList = new MultiDictionary<string, System.WeakReference>();

        public void Register(IColleague colleague, IEnumerable<string> messages)
        {
            lock (_internalListAccessLocker)
            {
                foreach (var item in messages)
                    internalList.AddValue(item, new System.WeakReference(colleague));
            }
        }

        public void Register(IColleague colleague, string message)
        {
            lock (_internalListAccessLocker)
                internalList.AddValue(message, new System.WeakReference(colleague));
        }

        public void Unregister(IColleague colleague, IEnumerable<string> messages)
        {
            lock (_internalListAccessLocker)
            {
                foreach (var message in messages)
                {
                    System.WeakReference existingWeakReference = GetWeakReference(message, colleague);
                    if (existingWeakReference != null)
                        internalList.RemoveValue(message, existingWeakReference);
                }
            }
        }

        public void Unregister(IColleague colleague, string message)
        {
            lock (_internalListAccessLocker)
            {
                System.WeakReference weakReference = GetWeakReference(message, colleague);
                if (weakReference != null)
                    internalList.RemoveValue(message, weakReference);
            }
        }

        public void NotifyColleagues(string message)
        {
            NotifyColleagues(message, null);
        }

        public void NotifyColleagues(string message, object args)
        {
            lock (_internalListAccessLocker)
            {
                if (internalList.ContainsKey(message))
                {
                    // Count is read again on every pass, so the loop bound shrinks as dead entries
                    // are removed.
                    for (int i = 0; i < internalList[message].Count; i++)
                    {
                        var wr = internalList[message][i];
                        // If the target has been collected, or is not an IColleague, this yields
                        // null and the entry is pruned.
                        var colleague = wr.Target == null ? null : wr.Target as IColleague;
                        if (colleague != null)
                            colleague.MessageNotification(message, args);
                        else
                        {
                            internalList[message].Remove(wr);
                            // Stepping i back makes the next pass look at the same index again,
                            // which after the removal holds the entry that followed the removed
                            // one.
                            i--;
                        }
                    }
                }
            }
        }

        private System.WeakReference GetWeakReference<T>(string message, T t) where T : class
        {
            System.WeakReference weakReference = null;
            lock (_internalListAccessLocker)
            {
                if (internalList.ContainsKey(message))
                    weakReference = internalList[message].Find(wr => wr.Target != null && (wr.Target as T) == t);
            }
            return weakReference;
        }
    }
}
