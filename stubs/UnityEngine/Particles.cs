// Stand-in for UnityEngine.ParticleSystem: no particles are simulated; it holds its play state and main
// settings, and a non-looping system stops by itself once its duration has run (Host.Tick).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        static readonly List<ParticleSystem> _active = new List<ParticleSystem>();
        bool _loop = true, _playing;
        float _duration = 5f;

        static ParticleSystem()
        {
            Host.Tick += dt =>
            {
                foreach (var p in _active.ToArray())
                {
                    if (p == null || !p._playing) { _active.Remove(p); continue; }
                    p._time += dt;
                    if (!p._loop && p._time >= p._duration) { p._playing = false; _active.Remove(p); }
                }
            };
            Host.OnReset += () => _active.Clear();
        }

        /// <summary>Like Unity's module: a view whose setters change the system it came from.</summary>
        public struct MainModule
        {
            readonly ParticleSystem _ps;
            internal MainModule(ParticleSystem ps) { _ps = ps; }
            public bool loop { get => _ps._loop; set => _ps._loop = value; }
            public float duration { get => _ps._duration; set => _ps._duration = value; }
        }

        public MainModule main => new MainModule(this);
        float _time;
        public bool isPlaying => _playing;

        public void Play(bool withChildren = true)
        {
            if (!_playing) _time = 0;
            _playing = true;
            if (!_active.Contains(this)) _active.Add(this);
        }
    }
}
