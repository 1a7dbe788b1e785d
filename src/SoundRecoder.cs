/*
 * Starts a one-shot microphone recording, counts it down each second through InvokeRepeating, then
 * turns the clip into 16-bit little-endian PCM bytes. Playback does the reverse with the same
 * sample rate, so sender and receiver must agree on m_SampleRate.
 */
using System;
using UnityEngine;

/// <summary>
/// Push-to-talk recorder beside InGameVoiceChatUI: records m_RecordTimeSec seconds from the first
/// microphone as 16-bit mono PCM, counts down every second, and plays received clips.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SoundRecoder : MonoBehaviour
{
    /// <summary>
    /// With 10 seconds at 8000 Hz, a full recording is 80000 samples, 160000 bytes.
    /// </summary>
    public int m_RecordTimeSec = 10;
    public int m_SampleRate = 8000;

    InGameVoiceChatUI m_UI;
    AudioSource m_Source;
    AudioClip m_Clip;
    string m_Device;
    int m_RemainTime;
    /// <summary>
    /// Empty rather than null, so GetClipData before any recording returns no bytes.
    /// </summary>
    byte[] m_ClipData = new byte[0];

    void Awake()
    {
        m_UI = GetComponent<InGameVoiceChatUI>();
        m_Source = GetComponent<AudioSource>();
    }

    public int SampleRate { get { return m_SampleRate; } }

    public int GetRecordTimeSec() { return m_RecordTimeSec; }

    public int GetRemainTime() { return m_RemainTime; }

    public void StartRecord()
    {
        m_Clip = null;
        if (Microphone.devices.Length > 0)
        {
            m_Device = Microphone.devices[0];
            // Not looping, so the clip stops filling at its end instead of wrapping.
            m_Clip = Microphone.Start(m_Device, false, m_RecordTimeSec, m_SampleRate);
        }
        // No device or no permission: the UI drops the recording state.
        if (m_Clip == null)
        {
            m_UI.OnRecordCancel();
            return;
        }
        m_RemainTime = m_RecordTimeSec;
        m_UI.OnCountDown();
        // The first tick comes one second after start, then one each second.
        InvokeRepeating("CountDown", 1, 1);
    }

    void CountDown()
    {
        // With 10 seconds, ticks 1 to 9 leave 9 down to 1 and update the UI; tick 10 reaches 0 and
        // stops.
        if (--m_RemainTime > 0)
        {
            m_UI.OnCountDown();
            return;
        }
        CancelInvoke("CountDown");
        StopRecord();
    }

    void StopRecord()
    {
        // Read before End stops the device; n is the count of samples actually recorded.
        int n = Microphone.GetPosition(m_Device);
        Microphone.End(m_Device);
        float[] samples = new float[n];
        if (n > 0) m_Clip.GetData(samples, 0);
        m_Clip = null;
        m_ClipData = new byte[n * 2];
        for (int i = 0; i < n; i++)
        {
            // A sample of 0.5 gives 16384; 1.0 gives 32768, which is clamped to 32767.
            short s = (short)Mathf.Clamp(samples[i] * 32768f, -32768f, 32767f);
            // Low byte first, then high byte.
            m_ClipData[i * 2] = (byte)s;
            m_ClipData[i * 2 + 1] = (byte)(s >> 8);
        }
        m_UI.OnRecordStop();
    }

    /// <summary>
    /// Peak of the last 256 recorded samples, 0 when not recording.
    /// </summary>
    public float Volume
    {
        get
        {
            if (m_Clip == null) return 0;
            int pos = Microphone.GetPosition(m_Device);
            if (pos < 256) return 0;
            float[] samples = new float[256];
            m_Clip.GetData(samples, pos - 256);
            float peak = 0;
            for (int i = 0; i < samples.Length; i++) peak = Mathf.Max(peak, Mathf.Abs(samples[i]));
            return Mathf.Clamp01(peak);
        }
    }

    /// <summary>
    /// 16-bit little-endian PCM of the last recording.
    /// </summary>
    public byte[] GetClipData() { return m_ClipData; }

    public void SetMute(bool mute) { m_Source.mute = mute; }

    public void PlayRecord(byte[] pcm)
    {
        // An odd trailing byte is dropped.
        float[] samples = new float[pcm.Length / 2];
        for (int i = 0; i < samples.Length; i++)
            samples[i] = BitConverter.ToInt16(pcm, i * 2) / 32768f;
        if (samples.Length == 0) return;
        AudioClip clip = AudioClip.Create("Voice", samples.Length, 1, m_SampleRate, false);
        clip.SetData(samples, 0);
        m_Source.clip = clip;
        m_Source.Play();
    }
}
