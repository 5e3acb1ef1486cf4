// Stand-in for the sound card: there is none here. The microphone hears a WAV file (SOUND_INPUT_FILE, default
// microphone.wav in the working folder; silent when there is none) once, at its own pace; the speaker writes what it
// plays to a WAV file (SOUND_OUTPUT_FILE, default speaker.wav), closed when the speaker is closed. Both are
// 16-bit mono PCM at the rate they are opened with.
using System;
using System.IO;
using System.Threading;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace Sound
{
    public class Microphone
    {
        private readonly int m_iSampleRate;
        private volatile bool m_bStop;

        /// <summary>Raised on the microphone's thread with each frame of PCM it hears.</summary>
        public event Action<byte[]> DataAvailable;

        public Microphone(int iSampleRate) { m_iSampleRate = iSampleRate; }

        /// <summary>Starts hearing, in frames of the given milliseconds.</summary>
        public void Start(int iFrameMilliseconds)
        {
            string szFile = Environment.GetEnvironmentVariable("SOUND_INPUT_FILE") ?? "microphone.wav";
            if (!File.Exists(szFile))
                return;
            m_bStop = false;
            new Thread(() =>
            {
                using (WaveFileReader reader = new WaveFileReader(szFile))
                {
                    ISampleProvider samples = reader.ToSampleProvider();
                    if (samples.WaveFormat.Channels == 2)
                        samples = samples.ToMono();
                    if (samples.WaveFormat.SampleRate != m_iSampleRate)
                        samples = new WdlResamplingSampleProvider(samples, m_iSampleRate);
                    IWaveProvider pcm = samples.ToWaveProvider16();
                    byte[] arrFrame = new byte[m_iSampleRate * 2 * iFrameMilliseconds / 1000];
                    int iRead;
                    while (!m_bStop && (iRead = pcm.Read(arrFrame, 0, arrFrame.Length)) > 0)
                    {
                        byte[] arrData = new byte[iRead];
                        Array.Copy(arrFrame, arrData, iRead);
                        DataAvailable?.Invoke(arrData);
                        Thread.Sleep(iFrameMilliseconds);
                    }
                }
            }) { IsBackground = true, Name = "Microphone" }.Start();
        }

        public void Stop() { m_bStop = true; }
    }

    public class Speaker : IDisposable
    {
        private readonly WaveFileWriter m_writer;

        public Speaker(int iSampleRate)
        {
            m_writer = new WaveFileWriter(Environment.GetEnvironmentVariable("SOUND_OUTPUT_FILE") ?? "speaker.wav", new WaveFormat(iSampleRate, 16, 1));
        }

        public void Play(byte[] arrPcm, int iOffset, int iCount)
        {
            lock (m_writer) m_writer.Write(arrPcm, iOffset, iCount);
        }

        public void Dispose()
        {
            lock (m_writer) m_writer.Dispose();
        }
    }
}
