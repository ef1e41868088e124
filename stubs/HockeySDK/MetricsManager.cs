// Stand-in for HockeySDK: event tracking writes each event on one line of standard output.
using System;
using System.Collections.Generic;
using System.Linq;

namespace HockeyApp
{
    public static class MetricsManager
    {
        /// <summary>
        /// Nothing is sent anywhere, unlike HockeySDK, which uploads tracked events to the
        /// HockeyApp service.
        /// </summary>
        public static void TrackEvent(string eventName, IDictionary<string, string> properties, IDictionary<string, double> measurements)
        {
            var fields = new List<string> { eventName };
            if (properties != null)
                fields.AddRange(properties.Select(p => p.Key + "=" + p.Value));
            if (measurements != null)
                fields.AddRange(measurements.Select(m => m.Key + "=" + m.Value.ToString(System.Globalization.CultureInfo.InvariantCulture)));
            Console.WriteLine("hockeyapp event: " + string.Join(" | ", fields));
        }
    }
}
