/*
 * Defines the numeric value sets and structure layouts used to describe audio capture and codec
 * settings and encoded output. Enum members hold the real quantities as their values, so callers
 * cast them to uint for AudioParam's plain integer fields. SOUND_CARD_INFO is byte-packed with
 * fixed inline arrays for marshalling, and OutputDataInfo pairs a raw pointer with a byte count.
 */
using System;
using System.Runtime.InteropServices;

namespace ValdeNix.Module.Audio
{
    #region 音频采集/编解码参数
    /// <summary>
    /// 码率
    /// </summary>
    public enum BitRateEncode
    {
        /// <summary>
        /// Each value is the rate itself, e.g. BITRATE_ENCODE_40k is 40000. Because every value is
        /// explicit, declaration order has no effect on a cast into nBitRate.
        /// </summary>
        BITRATE_ENCODE_8k = 8000,
        BITRATE_ENCODE_16k = 16000,
        BITRATE_ENCODE_32k = 32000,
        BITRATE_ENCODE_64k = 64000,
        BITRATE_ENCODE_128k = 128000,
        BITRATE_ENCODE_192k = 192000,
        BITRATE_ENCODE_40k = 40000,
        BITRATE_ENCODE_48k = 48000,
        BITRATE_ENCODE_56k = 56000,
        BITRATE_ENCODE_80k = 80000,
        BITRATE_ENCODE_96k = 96000,
        BITRATE_ENCODE_112k = 112000,
        BITRATE_ENCODE_144k = 144000,
        BITRATE_ENCODE_160k = 160000
    }

    /// <summary>
    /// PCM采样率
    /// </summary>
    public enum SampleratePcm
    {
        SAMPLERATE_08K = 8000,
        SAMPLERATE_16K = 16000,
        SAMPLERATE_32K = 32000,
        SAMPLERATE_44K1 = 44100,
        SAMPLERATE_48K = 48000
    }

    /// <summary>
    /// PCM位深度
    /// </summary>
    public enum BitsPcm
    {
        BITS_08 = 8,
        BITS_16 = 16
    }

    /// <summary>
    /// 音频压缩参数
    /// </summary>
    public enum AudioCompression
    {
        /// <summary>
        /// Codes are explicit and skip 3 and 4, so enAudioEncodeTypeEx must be cast from a member,
        /// not from its position.
        /// </summary>
        AUDIOTALKTYPE_G722      = 0,
        AUDIOTALKTYPE_G711_MU   = 1,
        AUDIOTALKTYPE_G711_A    = 2,
        AUDIOTALKTYPE_MP2L2     = 5,
        AUDIOTALKTYPE_G726      = 6,	// [ G726]
        AUDIOTALKTYPE_AAC       = 7,	// [AAC]
        AUDIOTALKTYPE_PCM       = 8
    }

    /// <summary>
    /// 声音播放设备特性结构
    /// </summary>
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct SOUND_CARD_INFO
    {
        /// <summary>
        /// With Pack = 1 the marshalled size is 128 + 7 × 4 + 16 × 4 = 220 bytes, with no padding
        /// between fields.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=128)]
        public byte[] byDeviceName;
        public uint  dwFrequency;
        public uint dwRefresh;
        public uint dwSync;
        public uint dwMonoSources;
        public uint dwStereoSources;
        public uint dwMajorVersion;
        public uint dwMinorVersion;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=16, ArraySubType = UnmanagedType.U4)]
        public uint[] dwReserved;
    }

    /// <summary>
    /// 音频采集/编解码参数结构
    /// </summary>
    public struct AudioParam
    {
        /// <summary>
        /// 声道 1-单声道 2-立体声
        /// </summary>
        public UInt16 nChannel;				

        /// <summary>
        /// 位深度，只有PCM设置有效
        /// </summary>
        public UInt16 nBitWidth;			

        /// <summary>
        /// 采样率，当enAudioEncodeTypeEx为PCM是需设成下列采样率值
        /// SAMPLERATE_08K
        /// SAMPLERATE_16K
        /// SAMPLERATE_32K
        /// SAMPLERATE_44K1
        /// SAMPLERATE_48K
        /// 其余编码类型采样率可任选
        /// </summary>
        public uint nSampleRate;

        /// <summary>
        /// 编码码率，只有当enAudioEncodeTypeEx为非PCM时需要设置
        /// </summary>
        public uint nBitRate;

        /// <summary>
        /// 音频格式枚举
        /// </summary>
        public uint enAudioEncodeTypeEx;
    };

    /// <summary>
    /// 音频编码后的数据结构，包括数据大小，数据指针和数据类型等
    /// </summary>
    public struct OutputDataInfo
    {
        /// <summary>
        /// pData is an unmanaged address with no length of its own, so reads must copy exactly
        /// dwDataLen bytes from it.
        /// </summary>
        public IntPtr pData;			// 数据指针 
        public uint dwDataLen;			// 数据长度
        public uint enDataType;			// 帧格式: 0-AAC  1-G722  2-G711U 3-G722格式 4-G711-AAC转换后的 PCM数据 
    };

    #endregion

}
