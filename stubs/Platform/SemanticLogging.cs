// Stand-in for the platform's semantic-logging event source: window events written to the log.
using System;
using AnalyzerInterface;

namespace TradeStation.SemanticLogging
{
    /// <summary>One written event: its name and payload.</summary>
    public class EventEntry : EventArgs
    {
        public EventEntry(string eventName, object[] payload)
        {
            Time = DateTime.Now;
            EventName = eventName;
            Payload = payload;
        }

        public DateTime Time { get; private set; }
        public string EventName { get; private set; }
        public object[] Payload { get; private set; }

        public override string ToString()
        {
            return EventName + "(" + string.Join(", ", Payload) + ")";
        }
    }

    /// <summary>Base of the event sources: each event goes to the log.</summary>
    public abstract class EventSourceBase
    {
        protected void WriteEvent(string eventName, params object[] payload)
        {
            var entry = new EventEntry(eventName, payload);
            LogHelper.GetLogger("SemanticLogging").Info(entry.ToString());
        }
    }
}

namespace TradeStation.SemanticLogging.Platform
{
    /// <summary>The platform's event source for the analyzer windows.</summary>
    public sealed class OptionStationEventSource : EventSourceBase
    {
        private static readonly OptionStationEventSource _log = new OptionStationEventSource();

        private OptionStationEventSource()
        {
        }

        public static OptionStationEventSource Log
        {
            get { return _log; }
        }

        public void WindowCreated(int handle, string title, int top, int left, int width, int height)
        {
            WriteEvent("WindowCreated", handle, title, top, left, width, height);
        }

        public void WindowDestroyed(int handle, string title, int top, int left, int width, int height)
        {
            WriteEvent("WindowDestroyed", handle, title, top, left, width, height);
        }
    }
}
