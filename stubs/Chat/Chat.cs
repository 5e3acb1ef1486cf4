// Stand-in for the chat library: ChatData sent through the host's message relay reaches every connected process as a ChatEvent.
using System;
using VideoOS.Platform;
using VideoOS.Platform.Messaging;

namespace Chat.Client
{
    public class ChatData
    {
        public string szType { get; set; }
        public string szData { get; set; }
        public string szIp { get; set; }
        public string szUuid { get; set; }
    }

    /// <summary>
    /// Registers on the VMS server stand-in for the chat message id when first asked for, and
    /// raises ChatEvent with a Message whose Data is the ChatData, for every ChatData any connected
    /// process sends, this one included.
    /// </summary>
    public class ChatClient
    {
        internal const string ChatMessageId = "Chat.ChatData";
        private static ChatClient _instance;
        private static readonly object _lock = new object();
        private readonly MessageCommunication _communication;

        public event MessageReceiver ChatEvent;

        private ChatClient()
        {
            ServerId serverId = EnvironmentManager.Instance.MasterSite.ServerId;
            MessageCommunicationManager.Start(serverId);
            _communication = MessageCommunicationManager.Get(serverId);
            _communication.RegisterCommunicationFilter(Received, new CommunicationIdFilter(ChatMessageId));
        }

        public static ChatClient GetInstance()
        {
            lock (_lock) return _instance ?? (_instance = new ChatClient());
        }

        public void OnClickSend(ChatData data)
        {
            _communication.TransmitMessage(new Message(ChatMessageId, data), null, null, null);
        }

        private object Received(Message message, FQID dest, FQID source)
        {
            MessageReceiver handler = ChatEvent;
            if (handler != null) handler(message, dest, source);
            return null;
        }
    }
}

namespace Chat.Entity
{
    /// <summary>The szType values of the requests and replies.</summary>
    public static class ChatCsType
    {
        public const string PeopleCounting_RequestType = "PeopleCounting_Request";
        public const string PeopleCounting_ResponseType = "PeopleCounting_Response";
        public const string PicTargetModelData_RequestType = "PicTargetModelData_Request";
        public const string PicTargetModelData_ResponseType = "PicTargetModelData_Response";
        public const string FaceCaptureSearch_RequestType = "FaceCaptureSearch_Request";
        public const string FaceCaptureSearch_ResponseType = "FaceCaptureSearch_Response";
        public const string FaceCaptureSearchByPic_RequestType = "FaceCaptureSearchByPic_Request";
        public const string FaceCaptureSearchByPic_ResponseType = "FaceCaptureSearchByPic_Response";
        public const string FaceRecognitionStatus_RequestType = "FaceRecognitionStatus_Request";
        public const string FaceRecognitionStatus_ResponseType = "FaceRecognitionStatus_Response";
        public const string FaceRecognitionLibName_RequestType = "FaceRecognitionLibName_Request";
        public const string FaceRecognitionLibName_ResponseType = "FaceRecognitionLibName_Response";
        public const string FaceDeviceLibName_RequestType = "FaceDeviceLibName_Request";
        public const string FaceDeviceLibName_ResponseType = "FaceDeviceLibName_Response";
        public const string PoliceGroup_RequestType = "PoliceGroup_Request";
        public const string PoliceGroup_ResponseType = "PoliceGroup_Response";
        public const string PoliceInfoList_RequestType = "PoliceInfoList_Request";
        public const string PoliceInfoList_ResponseType = "PoliceInfoList_Response";
        public const string UpdateGroupOfPolice_ResponseType = "UpdateGroupOfPolice_Response";
        public const string StartAudioIntercom_RequestType = "StartAudioIntercom_Request";
        public const string AudioIntercomData_ResponseType = "AudioIntercomData_Response";
        public const string AudioParam_ResponseType = "AudioParam_Response";
        public const string StartPreview_RequestType = "StartPreview_Request";
        public const string StartPreview_ResponseType = "StartPreview_Response";
        public const string MetadataChannelFQID_RequestType = "MetadataChannelFQID_Request";
    }
}

namespace Chat { internal class ChatNamespace { } }
namespace Chat.Communication { internal class CommunicationNamespace { } }
namespace HChatSDK.PoliceEntitys { internal class PoliceEntitysNamespace { } }
