// Stand-in for Unity Analytics (UnityEngine.Analytics): CustomEvent writes the event and its parameters to stderr.
using System;
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        public static void CustomEvent(string customEventName, IDictionary<string, object> eventData = null)
        {
            string text = "Analytics: " + customEventName;
            if (eventData != null)
                foreach (KeyValuePair<string, object> entry in eventData) text += " " + entry.Key + "=" + entry.Value;
            Console.Error.WriteLine(text);
        }
    }
}
