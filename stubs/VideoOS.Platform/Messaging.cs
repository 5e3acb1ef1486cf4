// Stand-in for the host SDK's messaging: messages, filters, and the relay between processes through the VMS server stand-in.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform.Messaging
{
    public class Message
    {
        public Message(string messageId) { MessageId = messageId; }
        public Message(string messageId, object data) { MessageId = messageId; Data = data; }
        public string MessageId { get; set; }
        public object Data { get; set; }
    }

    public static class MessageId
    {
        public static class SmartClient
        {
            public const string PlaybackCommand = "SmartClient.PlaybackCommand";
            public const string PlaybackCurrentTimeIndication = "SmartClient.PlaybackCurrentTimeIndication";
            public const string ThemeChangedIndication = "SmartClient.ThemeChangedIndication";
            public const string ShownWorkSpaceChangedIndication = "SmartClient.ShownWorkSpaceChangedIndication";
            public const string WorkSpaceStateChangedIndication = "SmartClient.WorkSpaceStateChangedIndication";
            public const string SelectedViewChangedIndication = "SmartClient.SelectedViewChangedIndication";
        }

        public static class Server
        {
            public const string NewAlarmIndication = "Server.NewAlarmIndication";
        }
    }

    public abstract class MessageFilter
    {
        internal abstract bool Matches(string messageId);
    }

    public class MessageIdFilter : MessageFilter
    {
        public MessageIdFilter(string messageId) { MessageId = messageId; }
        public string MessageId { get; private set; }
        internal override bool Matches(string messageId) { return messageId == MessageId; }
    }

    public class CommunicationIdFilter
    {
        public CommunicationIdFilter(string messageId) { MessageId = messageId; }
        public string MessageId { get; private set; }
    }

    public enum EndPointType { Server, Client }

    public class PlaybackCommandData
    {
        public string Command { get; set; }
        public DateTime DateTime { get; set; }
        public double Speed { get; set; }
    }

    public class PlaybackTimeInformationData
    {
        public FQID Item { get; set; }
        public DateTime CurrentTime { get; set; }
        public DateTime NextTime { get; set; }
        public DateTime PreviousTime { get; set; }
    }

    public static class MessageCommunicationManager
    {
        private static readonly Dictionary<ServerId, MessageCommunication> _started = new Dictionary<ServerId, MessageCommunication>();

        /// <summary>Connects this process to the VMS server stand-in at the server's host name and port.</summary>
        public static void Start(ServerId serverId)
        {
            lock (_started)
                if (!_started.ContainsKey(serverId)) _started[serverId] = new MessageCommunication(VmsConnection.Get(serverId));
        }

        public static MessageCommunication Get(ServerId serverId)
        {
            lock (_started)
            {
                MessageCommunication mc;
                return _started.TryGetValue(serverId, out mc) ? mc : null;
            }
        }
    }

    /// <summary>Messages registered here arrive from every connected process, this one included.</summary>
    public class MessageCommunication
    {
        private readonly VmsConnection _connection;

        internal MessageCommunication(VmsConnection connection) { _connection = connection; }

        public object RegisterCommunicationFilter(MessageReceiver receiver, CommunicationIdFilter filter)
        {
            return _connection.Register(filter.MessageId, receiver);
        }

        public object RegisterCommunicationFilter(MessageReceiver receiver, CommunicationIdFilter filter, FQID destination, EndPointType endPointType)
        {
            // This stub ignores the destination and end-point type and registers only by message
            // id, unlike the SDK, which uses them to narrow which messages arrive.
            return RegisterCommunicationFilter(receiver, filter);
        }

        public void UnRegisterCommunicationFilter(object token) { _connection.Unregister(token); }

        public void TransmitMessage(Message message, FQID destination, FQID destinationEndpoint, FQID sender)
        {
            // This stub ignores destinationEndpoint and passes only the destination and sender on,
            // unlike the SDK, which addresses the message to that endpoint.
            _connection.Transmit(message, destination, sender);
        }
    }
}
