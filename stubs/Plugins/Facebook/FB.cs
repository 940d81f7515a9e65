// Stands in for the Facebook SDK: initialisation, app activation and app events, printed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Facebook.Unity
{
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(Action onInitComplete = null)
        {
            IsInitialized = true;
            Console.WriteLine("[Facebook] init");
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            Console.WriteLine("[Facebook] activate app");
        }

        /// <summary>
        /// Events are only printed here, while the Facebook SDK sends them to Facebook's app
        /// analytics.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string text = "[Facebook] event " + logEvent;
            if (valueToSum.HasValue) text += " " + valueToSum.Value;
            if (parameters != null) text += " {" + string.Join(", ", parameters.Select(p => p.Key + ": " + p.Value)) + "}";
            Console.WriteLine(text);
        }
    }
}
