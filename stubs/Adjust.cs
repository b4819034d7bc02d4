// Stand-in for the attribution SDK (com.adjust.sdk): a plain replacement that sends nothing.
// Once started, each tracked event is reported with its token and parameters through the
// config's log delegate; before start nothing is tracked.
using System;
using System.Collections.Generic;
using System.Linq;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production,
    }

    public enum AdjustLogLevel
    {
        Verbose,
        Suppress,
    }

    public class AdjustConfig
    {
        internal readonly string appToken;
        internal Action<string> logDelegate;

        /// <summary>
        /// The environment argument is ignored here, while the real SDK uses it to choose sandbox
        /// or production.
        /// </summary>
        public AdjustConfig(string appToken, AdjustEnvironment environment)
        {
            this.appToken = appToken;
        }

        /// <summary>
        /// The level is ignored here, while the real SDK filters its logging by it.
        /// </summary>
        public void setLogLevel(AdjustLogLevel logLevel) { }

        public void setLogDelegate(Action<string> logDelegate)
        {
            this.logDelegate = logDelegate;
        }
    }

    public class AdjustEvent
    {
        internal readonly string eventToken;
        internal readonly List<KeyValuePair<string, string>> callbackParameters = new List<KeyValuePair<string, string>>();

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public void addCallbackParameter(string key, string value)
        {
            callbackParameters.Add(new KeyValuePair<string, string>(key, value));
        }
    }

    public static class Adjust
    {
        private static AdjustConfig started;

        public static void start(AdjustConfig adjustConfig)
        {
            started = adjustConfig;
        }

        public static void trackEvent(AdjustEvent adjustEvent)
        {
            if (started == null)
                return;
            string parameters = string.Join(", ", adjustEvent.callbackParameters.Select(p => p.Key + "=" + p.Value));
            started.logDelegate?.Invoke("Adjust: tracked event " + adjustEvent.eventToken + " {" + parameters + "}");
        }
    }
}
