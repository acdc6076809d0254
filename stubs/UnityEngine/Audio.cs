// Stand-in for the Unity engine (which can't run here): audio. Nothing is heard; clips have a
// length, sources keep a play position on the game clock (AudioSettings.dspTime), and the mixer
// keeps its parameters and the last snapshot transition.
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine {

    public sealed class AudioClip : Object {
        private AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }

        // A blank placeholder clip of lengthSamples / frequency seconds.
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public static class AudioSettings {
        // The game clock, in seconds.
        public static double dspTime { get { return EngineHost.clock; } }
    }

    // Playback runs from startAt (dspTime) at position offset; it wraps on loop, ends with the
    // clip otherwise, and stops at the scheduled end time.
    public sealed class AudioSource : Behaviour {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1;
        [SerializeField] private bool m_Loop;
        [SerializeField] private AudioMixerGroup m_OutputAudioMixerGroup;
        private bool playing;
        private double startAt;
        private double endAt = double.PositiveInfinity;
        private float offset;

        public AudioClip clip {
            get { return m_Clip; }
            set {
                if (ReferenceEquals(m_Clip, value)) return;
                m_Clip = value;
                playing = false;
                offset = 0;
            }
        }

        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }

        public bool isPlaying {
            get {
                Advance();
                return playing;
            }
        }

        public float time {
            get {
                Advance();
                if (!playing || AudioSettings.dspTime < startAt) return offset;
                return Position(AudioSettings.dspTime);
            }
            set {
                Advance();
                if (playing && AudioSettings.dspTime >= startAt) startAt = AudioSettings.dspTime;
                offset = m_Clip != null ? Mathf.Clamp(value, 0, m_Clip.length) : value;
            }
        }

        public void Play() {
            PlayScheduled(AudioSettings.dspTime);
        }

        public void PlayScheduled(double time) {
            Advance();
            if (playing && AudioSettings.dspTime >= startAt) offset = Position(AudioSettings.dspTime);
            playing = true;
            startAt = time;
            endAt = double.PositiveInfinity;
        }

        public void SetScheduledEndTime(double time) {
            Advance();
            endAt = time;
        }

        public void Stop() {
            playing = false;
            offset = 0;
        }

        float Position(double now) {
            float elapsed = offset + (float)(now - startAt);
            if (m_Clip == null || m_Clip.length <= 0) return 0;
            return m_Loop ? elapsed % m_Clip.length : Mathf.Min(elapsed, m_Clip.length);
        }

        void Advance() {
            if (!playing) return;
            double now = AudioSettings.dspTime;
            bool ended = now >= endAt;
            if (!m_Loop && now >= startAt && (m_Clip == null || offset + (now - startAt) >= m_Clip.length)) ended = true;
            if (ended) Stop();
        }
    }
}

namespace UnityEngine.Audio {

    public class AudioMixerGroup : Object { }

    public class AudioMixerSnapshot : Object { }

    public class AudioMixer : Object {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

        // False for a parameter that was never set.
        public bool GetFloat(string name, out float value) {
            // A name that was never set gives false in this stub. Unity gives true, with the
            // mixer's own value, for any exposed parameter.
            return floats.TryGetValue(name, out value);
        }

        public bool SetFloat(string name, float value) {
            // Any name is stored and true is always returned in this stub. Unity returns false for
            // a name that is not an exposed parameter.
            floats[name] = value;
            return true;
        }

        // The last transition, readable back.
        public AudioMixerSnapshot[] lastSnapshots { get; private set; }
        public float[] lastWeights { get; private set; }
        public float lastTransitionTime { get; private set; }

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach) {
            lastSnapshots = (AudioMixerSnapshot[])snapshots.Clone();
            lastWeights = (float[])weights.Clone();
            lastTransitionTime = timeToReach;
        }
    }
}
