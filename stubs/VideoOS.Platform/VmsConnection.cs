// Stand-in for the host SDK's link to the VMS server: one JSON-lines TCP connection per process to the VMS server stand-in.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    /// <summary>
    /// Keeps one connection to host:port, reconnecting every second while the server is away and
    /// registering the message ids again. Requests carry a sequence number and wait at most ten
    /// seconds for their answer; relayed messages are handed to the receivers in order on one thread.
    /// </summary>
    internal class VmsConnection
    {
        private static readonly Dictionary<string, VmsConnection> _connections = new Dictionary<string, VmsConnection>();
        private readonly string _host;
        private readonly int _port;
        private readonly object _writeLock = new object();
        private readonly List<Registration> _registrations = new List<Registration>();
        private readonly ConcurrentDictionary<int, Pending> _pending = new ConcurrentDictionary<int, Pending>();
        private readonly BlockingCollection<JObject> _inbox = new BlockingCollection<JObject>();
        private readonly ManualResetEvent _connected = new ManualResetEvent(false);
        private StreamWriter _writer;
        private int _seq;

        private class Registration { public string Id; public MessageReceiver Receiver; }
        private class Pending { public readonly ManualResetEvent Done = new ManualResetEvent(false); public JObject Reply; }

        internal static VmsConnection Get(ServerId serverId)
        {
            string host = serverId.ServerHostname;
            string key = host + ":" + serverId.Serverport;
            lock (_connections)
            {
                VmsConnection c;
                if (!_connections.TryGetValue(key, out c)) _connections[key] = c = new VmsConnection(host, serverId.Serverport);
                return c;
            }
        }

        private VmsConnection(string host, int port)
        {
            _host = host; _port = port;
            new Thread(ReadLoop) { IsBackground = true, Name = "VmsConnection" }.Start();
            new Thread(DispatchLoop) { IsBackground = true, Name = "VmsDispatch" }.Start();
        }

        internal object Register(string messageId, MessageReceiver receiver)
        {
            var r = new Registration { Id = messageId, Receiver = receiver };
            lock (_registrations) _registrations.Add(r);
            TryWrite(new JObject { ["op"] = "register", ["id"] = messageId });
            return r;
        }

        internal void Unregister(object token)
        {
            var r = token as Registration;
            if (r == null) return;
            // The server keeps one subscription per id for this process: it ends with the id's last receiver here.
            lock (_registrations)
            {
                _registrations.Remove(r);
                if (_registrations.Exists(x => x.Id == r.Id)) return;
            }
            TryWrite(new JObject { ["op"] = "unregister", ["id"] = r.Id });
        }

        internal void Transmit(Message message, FQID destination, FQID source)
        {
            JObject line = Wire.FromMessage(message, destination, source);
            line["op"] = "send";
            if (!WaitConnected() || !TryWrite(line)) throw new CommunicationMIPException("No connection to the VMS server at " + _host + ":" + _port);
        }

        /// <summary>Sends one request and returns the "result" of its answer.</summary>
        internal JToken Request(string op, JObject args)
        {
            int seq = Interlocked.Increment(ref _seq);
            args["op"] = op;
            args["seq"] = seq;
            var p = new Pending();
            _pending[seq] = p;
            try
            {
                if (!WaitConnected() || !TryWrite(args) || !p.Done.WaitOne(10000))
                    throw new CommunicationMIPException("No answer from the VMS server at " + _host + ":" + _port);
                if (p.Reply["error"] != null) throw new CommunicationMIPException((string)p.Reply["error"]);
                return p.Reply["result"];
            }
            finally { Pending removed; _pending.TryRemove(seq, out removed); }
        }

        private bool WaitConnected() { return _connected.WaitOne(3000); }

        private bool TryWrite(JObject line)
        {
            lock (_writeLock)
            {
                if (_writer == null) return false;
                try { _writer.WriteLine(line.ToString(Formatting.None)); _writer.Flush(); return true; }
                catch (Exception) { return false; }
            }
        }

        private void ReadLoop()
        {
            while (true)
            {
                try
                {
                    using (var client = new TcpClient())
                    {
                        client.Connect(_host, _port);
                        var stream = client.GetStream();
                        var reader = new StreamReader(stream, new UTF8Encoding(false));
                        lock (_writeLock) _writer = new StreamWriter(stream, new UTF8Encoding(false));
                        List<string> ids;
                        lock (_registrations) ids = _registrations.ConvertAll(r => r.Id);
                        foreach (string id in ids) TryWrite(new JObject { ["op"] = "register", ["id"] = id });
                        _connected.Set();
                        string text;
                        while ((text = reader.ReadLine()) != null)
                        {
                            JObject line = JObject.Parse(text);
                            Pending p;
                            if (line["seq"] != null && _pending.TryGetValue((int)line["seq"], out p)) { p.Reply = line; p.Done.Set(); }
                            else if ((string)line["op"] == "message") _inbox.Add(line);
                        }
                    }
                }
                catch (Exception) { }
                _connected.Reset();
                lock (_writeLock) _writer = null;
                Thread.Sleep(1000);
            }
        }

        private void DispatchLoop()
        {
            foreach (JObject line in _inbox.GetConsumingEnumerable())
            {
                string id = (string)line["id"];
                List<Registration> targets;
                lock (_registrations) targets = _registrations.FindAll(r => r.Id == id);
                if (targets.Count == 0) continue;
                FQID dest, source;
                Message message = Wire.ToMessage(line, out dest, out source);
                foreach (Registration r in targets)
                {
                    try { r.Receiver(message, dest, source); }
                    catch (Exception ex) { EnvironmentManager.Instance.Log(true, "MessageCommunication", "receiver of " + id + " failed", ex); }
                }
            }
        }
    }

    /// <summary>How messages and their data travel: the data as JSON with its type name beside it.</summary>
    internal static class Wire
    {
        internal static JObject FromMessage(Message message, FQID destination, FQID source)
        {
            var line = new JObject { ["id"] = message.MessageId };
            if (message.Data != null)
            {
                Type t = message.Data.GetType();
                line["type"] = t.FullName + ", " + t.Assembly.GetName().Name;
                line["data"] = JToken.FromObject(message.Data);
            }
            if (destination != null) line["dest"] = JToken.FromObject(destination);
            if (source != null) line["source"] = JToken.FromObject(source);
            return line;
        }

        internal static Message ToMessage(JObject line, out FQID destination, out FQID source)
        {
            object data = null;
            if (line["data"] != null)
            {
                Type t = FindType((string)line["type"]);
                data = t == null ? (object)line["data"] : line["data"].ToObject(t);
            }
            destination = line["dest"] == null ? null : line["dest"].ToObject<FQID>();
            source = line["source"] == null ? null : line["source"].ToObject<FQID>();
            return new Message((string)line["id"], data);
        }

        private static Type FindType(string name)
        {
            Type t = Type.GetType(name);
            if (t != null) return t;
            string fullName = name.Split(',')[0];
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                if ((t = asm.GetType(fullName)) != null) return t;
            return null;
        }
    }
}
