// Stand-in for Unity's audio (AudioClip, AudioSource, AudioType): no sound is made, only the
// play state is kept. A clip's length is estimated from its MP3 data (or given to AudioClip.Create); a playing
// source advances its time each frame (Host.Tick) and a non-looping one stops at the clip's end.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0, AIFF = 2, MPEG = 13, OGGVORBIS = 14, WAV = 20 }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0 };

        /// <summary>A clip standing for a sound file; its length comes from the first MP3 frame's bit rate (128 kbit/s if none).</summary>
        internal static AudioClip FromFile(string name, byte[] d)
        {
            int start = 0, kbps = 128;
            if (d.Length > 10 && d[0] == 'I' && d[1] == 'D' && d[2] == '3')
                start = 10 + ((d[6] & 0x7f) << 21 | (d[7] & 0x7f) << 14 | (d[8] & 0x7f) << 7 | (d[9] & 0x7f));
            for (int i = start; i + 2 < d.Length; i++)
                if (d[i] == 0xFF && (d[i + 1] & 0xE6) == 0xE2)
                {
                    bool mpeg1 = (d[i + 1] & 0x08) != 0;
                    int idx = d[i + 2] >> 4;
                    int[] t = mpeg1 ? new[] { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 } : new[] { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };
                    if (t[idx] > 0) { kbps = t[idx]; start = i; break; }
                }
            return new AudioClip { name = name, length = Math.Max(0, d.Length - start) * 8f / (kbps * 1000f) };
        }
    }

    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> _active = new List<AudioSource>();
        bool _playing;
        float _time;

        static AudioSource()
        {
            Host.Tick += Advance;
            Host.OnReset += () => _active.Clear();
        }

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying => _playing;

        /// <summary>Plays the clip from its start (nothing without a clip).</summary>
        public void Play()
        {
            if (clip == null) return;
            _playing = true; _time = 0;
            if (!_active.Contains(this)) _active.Add(this);
        }

        public void Stop() { _playing = false; _time = 0; }

        static void Advance(float dt)
        {
            foreach (var s in _active.ToArray())
            {
                if (s == null || !s._playing) { _active.Remove(s); continue; }
                if (!s.isActiveAndEnabled) { s.Stop(); _active.Remove(s); continue; }
                float len = s.clip != null ? s.clip.length : 0;
                s._time += dt * Math.Abs(s.pitch);
                if (s._time >= len && !(s.loop && len > 0)) { s.Stop(); _active.Remove(s); }
                else if (s._time >= len) s._time %= len;
            }
        }
    }
}
