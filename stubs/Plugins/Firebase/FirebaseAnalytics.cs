// Stand-in for Firebase Analytics (Firebase.Analytics): prints each event and its parameters.
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Firebase.Analytics
{
    /// <summary>An event parameter: a name with a text or number value.</summary>
    public class Parameter
    {
        private readonly string name;
        private readonly string value;

        public Parameter(string parameterName, string parameterValue)
        {
            name = parameterName;
            value = "\"" + parameterValue + "\"";
        }

        public Parameter(string parameterName, double parameterValue)
        {
            name = parameterName;
            value = parameterValue.ToString(CultureInfo.InvariantCulture);
        }

        public override string ToString()
        {
            return name + " = " + value;
        }
    }

    /// <summary>Analytics: events are printed, not sent.</summary>
    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name, params Parameter[] parameters)
        {
            string list = parameters == null ? string.Empty : string.Join(", ", parameters.Select(p => p.ToString()));
            Debug.Log("Firebase: event " + name + " {" + list + "}");
        }
    }
}
