// Stand-in for Unity's audio: AudioClip (a name and a length, no samples) and AudioSource, whose playback time
// advances with the engine's frames; nothing is heard.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        AudioClip() { }

        public float length { get; private set; }

        /// <summary>Host-facing: a silent clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        AudioClip m_Clip;
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        [NonSerialized] float m_Time;
        [NonSerialized] bool m_Playing, m_Paused, m_Seeked;

        public AudioClip clip
        {
            get => m_Clip;
            set { if (!ReferenceEquals(m_Clip, value)) Stop(); m_Clip = value; }
        }

        public float time
        {
            get => m_Time;
            set { m_Time = Mathf.Clamp(value, 0, m_Clip != null ? m_Clip.length : 0); m_Seeked = true; }
        }

        public bool isPlaying => m_Playing && !m_Paused;

        /// <summary>Starts from the time set since the last Play, else from the start.</summary>
        public void Play()
        {
            if (!m_Seeked) m_Time = 0;
            m_Seeked = false;
            m_Paused = false;
            m_Playing = m_Clip;
        }

        public void Pause() { if (m_Playing) m_Paused = true; }
        public void UnPause() => m_Paused = false;
        public void Stop() { m_Playing = m_Paused = m_Seeked = false; m_Time = 0; }

        internal override void EngineEnable() { base.EngineEnable(); if (playOnAwake) Play(); }
        internal override void EngineDisable() { base.EngineDisable(); Stop(); }

        internal void EngineTick(float dt)
        {
            if (!isPlaying) return;
            if (!m_Clip) { Stop(); return; }
            m_Time += dt;
            if (m_Time < m_Clip.length) return;
            if (loop && m_Clip.length > 0) m_Time %= m_Clip.length;
            else Stop();
        }
    }
}
