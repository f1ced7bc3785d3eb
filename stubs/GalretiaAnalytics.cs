/*
 * Stand-in for the maker's analytics client, whose service is not on this machine.
 * Each event is appended as one line of JSON to the file that Init names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Analytics
{
    public class GalretiaAnalytics : IGalretiaAnalytics
    {
        private static readonly GalretiaAnalytics instance = new GalretiaAnalytics();
        private readonly object sync = new object();
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();
        private readonly Dictionary<string, string> dimensions = new Dictionary<string, string>();
        private string path;

        public static GalretiaAnalytics GetAnalytics()
        {
            return instance;
        }

        public bool Init(string path)
        {
            try
            {
                File.AppendAllText(path, "");
                this.path = path;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void SetProperty(AnalyticsProperty[] analyticsProp, int arrayLength)
        {
            lock (sync)
            {
                for (int i = 0; i < arrayLength; i++)
                {
                    properties[analyticsProp[i].propertyName] = analyticsProp[i].propertyValue;
                }
            }
        }

        public void SetCustomDimension(string CustomDimensionName, string CustomDimensionValue)
        {
            lock (sync)
            {
                dimensions[CustomDimensionName] = CustomDimensionValue;
            }
        }

        public int LogEvent(string category, string action, string label, int value)
        {
            return LogEventWithProperties(category, action, label, value, new AnalyticsProperty[0], 0, true);
        }

        public int LogEventSynchronous(string category, string action, string label, int value)
        {
            return LogEventWithProperties(category, action, label, value, new AnalyticsProperty[0], 0, false);
        }

        public int LogEventWithProperties(string category, string action, string label, int value, AnalyticsProperty[] propertyArray, int arrayLength, bool is_event_async)
        {
            lock (sync)
            {
                if (path == null)
                {
                    return 0;
                }
                try
                {
                    var eventProperties = new Dictionary<string, string>(properties);
                    for (int i = 0; i < arrayLength; i++)
                    {
                        eventProperties[propertyArray[i].propertyName] = propertyArray[i].propertyValue;
                    }
                    var record = new { category, action, label, value, properties = eventProperties, dimensions };
                    File.AppendAllText(path, JsonConvert.SerializeObject(record) + Environment.NewLine);
                    return 1;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }
    }
}
