/*
 * Holds the settings of one two-way audio channel as strings, plus a list of linked video input
 * channel IDs and a string-to-string capability map.
 */
using System.Collections.Generic;

namespace ValdeNix.Module.Audio
{
    public class Two_Way_Audio_Channel
    {
        public string strID;
        public string strOpen;
        public string strAudioCompressionType;
        public string strAudioInboundCompressionType;
        public string strSpeakerVolume;
        public string strMicrophoneVolume;
        public string strNoisereduce;
        public string strAudioBitRate;
        public string strAudioInputType;
        public string strAssociateVideoInputs_enabled;
        public List<string> listVideoInputChannelID;
        public string strAudioSamplingRate;
        public Dictionary<string, string> dictCapability;

        public Two_Way_Audio_Channel()
        {
            // Every string starts empty rather than null, so fields that were never filled can
            // still be compared or joined.
            this.strID = string.Empty;
            this.strOpen = string.Empty;
            this.strAudioCompressionType = string.Empty;
            this.strAudioInboundCompressionType = string.Empty;
            this.strSpeakerVolume = string.Empty;
            this.strMicrophoneVolume = string.Empty;
            this.strNoisereduce = string.Empty;
            this.strAudioBitRate = string.Empty;
            this.strAudioInputType = string.Empty;
            this.strAssociateVideoInputs_enabled = string.Empty;
            // Both collections are created here, so entries can be added straight away without a
            // null check.
            this.listVideoInputChannelID = new List<string>();
            this.strAudioSamplingRate = string.Empty;
            this.dictCapability = new Dictionary<string, string>();
        }
    }
}
