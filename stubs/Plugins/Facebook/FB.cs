// Stand-in for the Facebook SDK (Facebook.Unity): initialisation, app events and app invites, printed.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>Called when FB.Init has finished.</summary>
    public delegate void InitDelegate();

    /// <summary>The Facebook SDK: Init makes it initialised; events and requests are printed.</summary>
    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>Makes the SDK initialised, then calls onInitComplete if given.</summary>
        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            Debug.Log("Facebook: initialised");
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>Prints the app event with its value and parameters.</summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string list = parameters == null ? string.Empty : string.Join(", ", parameters.Select(p => p.Key + " = " + p.Value));
            Debug.Log("Facebook: app event " + logEvent + (valueToSum.HasValue ? " value " + valueToSum.Value : string.Empty) + " {" + list + "}");
        }

        /// <summary>An app request (the invite to play): prints the message.</summary>
        public static void AppRequest(string message)
        {
            Debug.Log("Facebook: app request \"" + message + "\"");
        }

        /// <summary>Test hook: makes the SDK uninitialised again (its state is static and outlives Runtime.Reset).</summary>
        public static void ResetForTests()
        {
            IsInitialized = false;
        }
    }
}
