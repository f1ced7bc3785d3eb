/*
 * Keeps one multicast handler per event name in a static map. Register adds a handler under each
 * given name, and Unregister removes it and drops names left with no handlers. SendEvent calls a
 * name's handlers synchronously and ignores names that have none.
 */
using System;
using System.Collections.Generic;

namespace Shared
{
    public static class EventManager
    {
        static Dictionary<string,EventHandler> _NotifyListenersMap = new Dictionary<string, EventHandler>();
       

        public static void Register(List<string> eventNames, EventHandler eventHandler)
        {
            foreach (var e in eventNames)
            {
                // Registering the same handler twice for a name adds it twice, so it then runs
                // twice per event.
                if (_NotifyListenersMap.ContainsKey(e))
                    _NotifyListenersMap[e] += eventHandler;
                else
                    _NotifyListenersMap.Add(e,eventHandler);
            }
        }

        public static void Unregister(List<string> eventNames, EventHandler eventHandler)
        {
            foreach (var e in eventNames)
            {
                if (_NotifyListenersMap.ContainsKey(e))
                {
                    _NotifyListenersMap[e] -= eventHandler;
                    // Removing the last handler leaves null, so the entry is dropped; removing a
                    // handler never added leaves the entry unchanged.
                    if (_NotifyListenersMap[e] == null)
                    {
                        _NotifyListenersMap.Remove(e);
                    }
                }
            }
        }

        public static void SendEvent(string eventName, object sender, EventArgs args)
        {
            if (_NotifyListenersMap.ContainsKey(eventName))
            {
                _NotifyListenersMap[eventName]?.Invoke(sender, args);
            }
        }

        
    }
}
