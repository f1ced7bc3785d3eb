using Lanrora.Logger;

namespace Analytics
{
    public interface IGalretiaAnalytics
    {
        // To initialize ctxanalytics, bool value indicates success/failure
        bool Init(string path);

        // Set ctxanalytics event properties
        void SetProperty(AnalyticsProperty[] analyticsProp, int arrayLength);

        // To set ctxanalytics custom dimension
        void SetCustomDimension(string CustomDimensionName, string CustomDimensionValue);

        int LogEvent(string category, string action, string label, int value);

        // To send synchronous event
        int LogEventSynchronous(string category, string action, string label, int value);

        int LogEventWithProperties(string category, string action, string label, int value, AnalyticsProperty[] propertyArray, int arrayLength, bool is_event_async);
    }    
}
