/*
 * Keeps one process-wide table from an event name to a combined delegate, so that every listener
 * added under a name runs when that name is broadcast with two arguments.
 */
using System;
using System.Collections.Generic;

namespace Hot2
{
    public static class Hot2EventCenter
    {
        private static readonly Dictionary<string, Delegate> mEventTable = new Dictionary<string, Delegate>();

        public static void AddListener<T, W>(string eventType, Hot2EventCallBack<T, W> callBack)
        {
            lock (mEventTable)
            {
                mEventTable.TryGetValue(eventType, out Delegate listeners);
                // Combining with a missing (null) entry yields the callback itself, so the first
                // listener needs no special case.
                mEventTable[eventType] = Delegate.Combine(listeners, callBack);
            }
        }

        public static void BroadCast<T, W>(string eventType, T arg1, W arg2)
        {
            Delegate listeners;
            lock (mEventTable)
            {
                // The lookup happens under the lock, but the invocation happens outside it. If the
                // stored delegate's type differs from <T, W>, the as cast gives null and nothing
                // runs.
                mEventTable.TryGetValue(eventType, out listeners);
            }
            (listeners as Hot2EventCallBack<T, W>)?.Invoke(arg1, arg2);
        }
    }
}
