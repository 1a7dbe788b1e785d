// Stand-in for the engine's audio data and microphone: an AudioClip holds its samples; the microphone is the 16-bit PCM WAV file named by GAME_MIC_WAV (no file, no device), heard in real time from Start.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        internal float[] m_Data = new float[0];
        int m_Channels = 1, m_Frequency;

        public int samples { get { return m_Data.Length / m_Channels; } }
        public int frequency { get { return m_Frequency; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.m_Channels = channels;
            clip.m_Frequency = frequency;
            clip.m_Data = new float[lengthSamples * channels];
            return clip;
        }

        // Both copy data.Length values from offsetSamples on, wrapping around the clip's end.
        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) data[i] = m_Data[(offsetSamples * m_Channels + i) % m_Data.Length];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) m_Data[(offsetSamples * m_Channels + i) % m_Data.Length] = data[i];
            return true;
        }
    }

    public static class Microphone
    {
        class Recording
        {
            public AudioClip clip;
            public float[] source;
            public float start;
            public bool loop;
            public int written;
        }

        static readonly Dictionary<string, Recording> s_Recordings = new Dictionary<string, Recording>();

        static string WavPath { get { return Environment.GetEnvironmentVariable("GAME_MIC_WAV"); } }

        public static string[] devices
        {
            get { string f = WavPath; return !string.IsNullOrEmpty(f) && File.Exists(f) ? new[] { Path.GetFileName(f) } : new string[0]; }
        }

        static string Device(string deviceName)
        {
            return string.IsNullOrEmpty(deviceName) && devices.Length > 0 ? devices[0] : deviceName ?? "";
        }

        /// <summary>A mono clip of lengthSec seconds that fills with the file's samples as time passes.</summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            string device = Device(deviceName);
            if (Array.IndexOf(devices, device) < 0 || lengthSec <= 0 || frequency <= 0) return null;
            Recording r = new Recording();
            r.source = ReadWav(WavPath, frequency);
            r.clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            r.start = Time.realtimeSinceStartup;
            r.loop = loop;
            s_Recordings[device] = r;
            return r.clip;
        }

        /// <summary>The sample the recording writes next; a recording that is not looped stops at the clip's end.</summary>
        public static int GetPosition(string deviceName)
        {
            Recording r;
            if (!s_Recordings.TryGetValue(Device(deviceName), out r)) return 0;
            int length = r.clip.samples, now = (int)((Time.realtimeSinceStartup - r.start) * r.clip.frequency);
            if (!r.loop) now = Math.Min(now, length);
            for (; r.written < now; r.written++)
                r.clip.m_Data[r.written % length] = r.written < r.source.Length ? r.source[r.written] : 0f;
            return r.loop ? now % length : now;
        }

        public static void End(string deviceName)
        {
            GetPosition(deviceName);
            s_Recordings.Remove(Device(deviceName));
        }

        // The data chunk's frames, channels averaged, taken at the requested frequency.
        static float[] ReadWav(string path, int frequency)
        {
            byte[] b = File.ReadAllBytes(path);
            int channels = 1, rate = frequency, data = 0, size = 0;
            for (int at = 12; at + 8 <= b.Length;)
            {
                string id = Encoding.ASCII.GetString(b, at, 4);
                int n = BitConverter.ToInt32(b, at + 4);
                if (id == "fmt ") { channels = BitConverter.ToInt16(b, at + 10); rate = BitConverter.ToInt32(b, at + 12); }
                if (id == "data") { data = at + 8; size = Math.Min(n, b.Length - data); break; }
                at += 8 + n + (n & 1);
            }
            int frames = size / (2 * channels);
            float[] s = new float[(long)frames * frequency / rate];
            for (int i = 0; i < s.Length; i++)
            {
                int f = (int)((long)i * rate / frequency), sum = 0;
                for (int c = 0; c < channels; c++) sum += BitConverter.ToInt16(b, data + (f * channels + c) * 2);
                s[i] = sum / (32768f * channels);
            }
            return s;
        }
    }
}
