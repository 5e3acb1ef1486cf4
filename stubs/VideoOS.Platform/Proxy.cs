// Stand-in for the host SDK's alarm proxy: alarm and event lines, filters and orders, and the alarm client of the VMS server stand-in.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using VideoOS.Platform.Data;
using VideoOS.Platform.Proxy.Alarm;

namespace VideoOS.Platform.Proxy.Alarm
{
    public class AlarmLine
    {
        public Guid Id { get; set; }
        public string Message { get; set; }
        public string Description { get; set; }
        public int State { get; set; }
        public int Priority { get; set; }
        public DateTime Timestamp { get; set; }
        public string SourceName { get; set; }
        public Guid SourceId { get; set; }
        public string CustomTag { get; set; }
    }

    public class EventLine
    {
        public Guid Id { get; set; }
        public string Message { get; set; }
        public DateTime Timestamp { get; set; }
        public string SourceName { get; set; }
        public Guid SourceId { get; set; }
        public string ObjectName { get; set; }
        public string CustomTag { get; set; }
    }

    public enum Operator { Equals, LessThan, GreaterThan }

    public enum Target { Message, SourceName, ObjectName, Timestamp }

    public enum Order { Ascending, Descending }

    public class Condition
    {
        public Operator Operator { get; set; }
        public Target Target { get; set; }
        public object Value { get; set; }
    }

    public class OrderBy
    {
        public Order Order { get; set; }
        public Target Target { get; set; }
    }

    public class AlarmFilter
    {
        public Condition[] Conditions { get; set; }
        public OrderBy[] Orders { get; set; }
    }

    public class EventFilter
    {
        public Condition[] Conditions { get; set; }
        public OrderBy[] Orders { get; set; }
    }

    public class AlarmHistory
    {
        public Guid AlarmId { get; set; }
        public string Text { get; set; }
        public int State { get; set; }
        public int Priority { get; set; }
        public DateTime Time { get; set; }
        public string AssignedTo { get; set; }
    }
}

namespace VideoOS.Platform.Proxy.AlarmClient
{
    public interface IAlarmClient
    {
        AlarmLine[] GetAlarmLines(int from, int count, AlarmFilter filter);
        EventLine[] GetEventLines(int from, int count, EventFilter filter);
        Data.Alarm Get(Guid id);
        BaseEvent GetEvent(Guid id);
        AlarmHistory[] GetAlarmHistory(Guid id);
        void UpdateAlarm(Guid id, string text, int state, int priority, DateTime time, string assignedTo);
        /// <summary>Adds an alarm; the server tells every process registered for Server.NewAlarmIndication.</summary>
        Guid Add(Data.Alarm alarm);
        /// <summary>Adds an event (an AnalyticsEvent keeps its snapshots).</summary>
        Guid AddEvent(AnalyticsEvent analyticsEvent);
    }

    public class AlarmClientManager
    {
        public IAlarmClient GetAlarmClient(ServerId serverId) { return new AlarmClient(VmsConnection.Get(serverId)); }
    }

    internal class AlarmClient : IAlarmClient
    {
        private readonly VmsConnection _c;
        internal AlarmClient(VmsConnection connection) { _c = connection; }

        private static JObject Lines(int from, int count, object filter)
        {
            return new JObject { ["from"] = from, ["count"] = count, ["filter"] = filter == null ? null : JToken.FromObject(filter) };
        }

        public AlarmLine[] GetAlarmLines(int from, int count, AlarmFilter filter) { return _c.Request("getAlarmLines", Lines(from, count, filter)).ToObject<AlarmLine[]>(); }

        public EventLine[] GetEventLines(int from, int count, EventFilter filter) { return _c.Request("getEventLines", Lines(from, count, filter)).ToObject<EventLine[]>(); }

        public Data.Alarm Get(Guid id) { return _c.Request("getAlarm", new JObject { ["id"] = id }).ToObject<Data.Alarm>(); }

        /// <summary>
        /// In this stub every event comes back as an AnalyticsEvent, whatever kind was stored; the
        /// real alarm client returns a BaseEvent of the event's own type.
        /// </summary>
        public BaseEvent GetEvent(Guid id) { return _c.Request("getEvent", new JObject { ["id"] = id }).ToObject<AnalyticsEvent>(); }

        public AlarmHistory[] GetAlarmHistory(Guid id) { return _c.Request("getAlarmHistory", new JObject { ["id"] = id }).ToObject<AlarmHistory[]>(); }

        public void UpdateAlarm(Guid id, string text, int state, int priority, DateTime time, string assignedTo)
        {
            _c.Request("updateAlarm", new JObject { ["id"] = id, ["text"] = text, ["state"] = state, ["priority"] = priority, ["time"] = time, ["assignedTo"] = assignedTo });
        }

        public Guid Add(Data.Alarm alarm) { return _c.Request("addAlarm", new JObject { ["alarm"] = JToken.FromObject(alarm) }).ToObject<Guid>(); }

        public Guid AddEvent(AnalyticsEvent analyticsEvent) { return _c.Request("addEvent", new JObject { ["event"] = JToken.FromObject(analyticsEvent) }).ToObject<Guid>(); }
    }
}
