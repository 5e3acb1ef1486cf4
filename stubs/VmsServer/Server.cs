// Stand-in for the VMS server: alarms and events in memory, and the message relay between connected processes (JSON lines over TCP).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;
using VideoOS.Platform.Proxy.Alarm;

namespace VmsServer
{
    public class Server
    {
        private readonly object _lock = new object();
        private readonly List<Alarm> _alarms = new List<Alarm>();
        private readonly List<AnalyticsEvent> _events = new List<AnalyticsEvent>();
        private readonly List<AlarmHistory> _history = new List<AlarmHistory>();
        private readonly List<Connection> _connections = new List<Connection>();
        private TcpListener _listener;

        private class Connection
        {
            public StreamWriter Writer;
            public readonly HashSet<string> Ids = new HashSet<string>();
            public void Write(JObject line)
            {
                lock (this)
                {
                    try { Writer.WriteLine(line.ToString(Formatting.None)); Writer.Flush(); } catch (Exception) { }
                }
            }
        }

        /// <summary>Listens on 127.0.0.1; port 0 takes a free one. Returns the port.</summary>
        public int Start(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
            return ((IPEndPoint)_listener.LocalEndpoint).Port;
        }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        private void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var c = new Connection { Writer = new StreamWriter(stream, new UTF8Encoding(false)) };
            lock (_connections) _connections.Add(c);
            try
            {
                var reader = new StreamReader(stream, new UTF8Encoding(false));
                string text;
                while ((text = reader.ReadLine()) != null)
                {
                    JObject line = JObject.Parse(text);
                    string op = (string)line["op"];
                    if (op == "register") { lock (c) c.Ids.Add((string)line["id"]); continue; }
                    if (op == "unregister") { lock (c) c.Ids.Remove((string)line["id"]); continue; }
                    if (op == "send") { line["op"] = "message"; Relay(line); continue; }
                    var reply = new JObject { ["seq"] = line["seq"] };
                    try { reply["result"] = Answer(op, line) ?? JValue.CreateNull(); }
                    catch (Exception ex) { reply["error"] = ex.Message; }
                    c.Write(reply);
                }
            }
            catch (IOException) { }
            finally
            {
                lock (_connections) _connections.Remove(c);
                client.Close();
            }
        }

        /// <summary>Hands the message to every connection registered for its id, the sender's included.</summary>
        private void Relay(JObject line)
        {
            string id = (string)line["id"];
            List<Connection> targets;
            lock (_connections) targets = _connections.Where(x => { lock (x) return x.Ids.Contains(id); }).ToList();
            foreach (Connection t in targets) t.Write(line);
        }

        private JToken Answer(string op, JObject line)
        {
            switch (op)
            {
                case "getAlarmLines":
                    lock (_lock) return JToken.FromObject(Select(_alarms.Select(ToLine), line).ToArray());
                case "getEventLines":
                    lock (_lock) return JToken.FromObject(Select(_events.Select(ToLine), line).ToArray());
                case "getAlarm":
                    lock (_lock) return Found(_alarms.FirstOrDefault(a => a.EventHeader.ID == (Guid)line["id"]), line);
                case "getEvent":
                    lock (_lock) return Found(_events.FirstOrDefault(e => e.EventHeader.ID == (Guid)line["id"]), line);
                case "getAlarmHistory":
                    lock (_lock) return JToken.FromObject(_history.Where(h => h.AlarmId == (Guid)line["id"]).Reverse().ToArray());
                case "updateAlarm":
                    return Update(line);
                case "addAlarm":
                    return AddAlarm(line["alarm"].ToObject<Alarm>());
                case "addEvent":
                    return AddEvent(line["event"].ToObject<AnalyticsEvent>());
            }
            throw new InvalidOperationException("unknown request " + op);
        }

        private static JToken Found(object item, JObject line)
        {
            if (item == null) throw new KeyNotFoundException("no item with id " + line["id"]);
            return JToken.FromObject(item);
        }

        private JToken Update(JObject line)
        {
            lock (_lock)
            {
                Alarm alarm = _alarms.FirstOrDefault(a => a.EventHeader.ID == (Guid)line["id"]);
                if (alarm == null) throw new KeyNotFoundException("no alarm with id " + line["id"]);
                alarm.State = (int)line["state"];
                alarm.EventHeader.Priority = (int)line["priority"];
                alarm.AssignedTo = (string)line["assignedTo"];
                _history.Add(new AlarmHistory
                {
                    AlarmId = alarm.EventHeader.ID, Text = (string)line["text"], State = alarm.State,
                    Priority = alarm.EventHeader.Priority, Time = (DateTime)line["time"], AssignedTo = alarm.AssignedTo
                });
            }
            return null;
        }

        /// <summary>Stores the alarm (new id, and now when it has no time) and tells the receivers of Server.NewAlarmIndication.</summary>
        public JToken AddAlarm(Alarm alarm)
        {
            Stamp(alarm.EventHeader);
            lock (_lock) _alarms.Add(alarm);
            JObject line = Wire.FromMessage(new Message(MessageId.Server.NewAlarmIndication, alarm), null, null);
            line["op"] = "message";
            Relay(line);
            return JToken.FromObject(alarm.EventHeader.ID);
        }

        public JToken AddEvent(AnalyticsEvent ev)
        {
            Stamp(ev.EventHeader);
            lock (_lock) _events.Add(ev);
            return JToken.FromObject(ev.EventHeader.ID);
        }

        private static void Stamp(EventHeader header)
        {
            if (header.ID == Guid.Empty) header.ID = Guid.NewGuid();
            if (header.Timestamp == default(DateTime)) header.Timestamp = DateTime.UtcNow;
            header.Timestamp = header.Timestamp.ToUniversalTime();
        }

        private static AlarmLine ToLine(Alarm a)
        {
            EventHeader h = a.EventHeader;
            return new AlarmLine
            {
                Id = h.ID, Message = h.Message, Description = a.Description, State = a.State, Priority = h.Priority, Timestamp = h.Timestamp,
                SourceName = h.Source == null ? null : h.Source.Name, SourceId = h.Source == null || h.Source.FQID == null ? Guid.Empty : h.Source.FQID.ObjectId,
                CustomTag = h.CustomTag
            };
        }

        private static EventLine ToLine(AnalyticsEvent e)
        {
            EventHeader h = e.EventHeader;
            string source = h.Source == null ? null : h.Source.Name;
            return new EventLine
            {
                Id = h.ID, Message = h.Message, Timestamp = h.Timestamp, SourceName = source, ObjectName = source,
                SourceId = h.Source == null || h.Source.FQID == null ? Guid.Empty : h.Source.FQID.ObjectId, CustomTag = h.CustomTag
            };
        }

        /// <summary>The lines that meet every condition, in the orders asked (else as added), from "from", at most "count".</summary>
        private static IEnumerable<T> Select<T>(IEnumerable<T> lines, JObject request)
        {
            var filter = request["filter"] as JObject;
            var conditions = filter?["Conditions"]?.ToObject<Condition[]>() ?? new Condition[0];
            var orders = filter?["Orders"]?.ToObject<OrderBy[]>() ?? new OrderBy[0];
            IEnumerable<T> result = lines.Where(l => conditions.All(c => Meets(Value(l, c.Target), c)));
            IOrderedEnumerable<T> ordered = null;
            foreach (OrderBy o in orders)
            {
                Func<T, object> key = l => Value(l, o.Target);
                bool desc = o.Order == Order.Descending;
                ordered = ordered == null
                    ? (desc ? result.OrderByDescending(key, Comparer<object>.Default) : result.OrderBy(key, Comparer<object>.Default))
                    : (desc ? ordered.ThenByDescending(key, Comparer<object>.Default) : ordered.ThenBy(key, Comparer<object>.Default));
            }
            return (ordered ?? result).Skip((int)request["from"]).Take((int)request["count"]).ToList();
        }

        private static object Value(object line, Target target)
        {
            var property = line.GetType().GetProperty(target.ToString());
            return property == null ? null : property.GetValue(line);
        }

        private static bool Meets(object actual, Condition c)
        {
            if (actual == null) return false;
            int cmp;
            if (actual is DateTime) cmp = ((DateTime)actual).CompareTo(Convert.ToDateTime(c.Value).ToUniversalTime());
            else cmp = string.CompareOrdinal((string)actual, Convert.ToString(c.Value));
            switch (c.Operator)
            {
                case Operator.Equals: return cmp == 0;
                case Operator.LessThan: return cmp < 0;
                case Operator.GreaterThan: return cmp > 0;
            }
            return false;
        }
    }
}
