// Stand-in for Unity Analytics (UnityEngine.Analytics): custom events are printed instead of sent.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace UnityEngine.Analytics
{
    public static class Analytics
    {
        /// <summary>
        /// Returns nothing in this stub, where Unity's CustomEvent returns an AnalyticsResult.
        /// </summary>
        public static void CustomEvent(string eventName, IDictionary<string, object> data)
        {
            StringBuilder line = new StringBuilder("[analytics] ").Append(eventName);
            if (data != null)
                foreach (KeyValuePair<string, object> kv in data)
                    line.Append(' ').Append(kv.Key).Append('=').Append(Convert.ToString(kv.Value, CultureInfo.InvariantCulture));
            Console.Out.WriteLine(line.ToString());
        }
    }
}
