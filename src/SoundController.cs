using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The game's audio manager. Sounds are played by id on AudioSources of one persistent object;
/// the id "music" belongs to the group "music", every other id to "sfx", and "all" covers both.
/// Clips come from Resources "Sounds/{id}" (or UpdateSoundAudioClip, e.g. the land music); an id
/// without a clip gets a one-second silent placeholder. A source's volume is the play volume times
/// the fade, the changeVolume factor of its id and group, and the group volume; a muted group (or
/// "all") plays at zero. Mute states are saved in PlayerPrefs.
/// </summary>
public static class SoundController
{
	public const string GROUP_MUSIC = "music";
	public const string GROUP_SFX = "sfx";
	public const string GROUP_ALL = "all";

	private class PlayingSound
	{
		public string id;
		public string group;
		public AudioSource source;
		public float volume = 1f;
		public float fade = 1f;
		public float endTime;       // for one-shots, the time the clip has run out
		public bool stopping;
		public Tween tween;
	}

	private static GameObject _root;
	private static readonly List<PlayingSound> _sounds = new List<PlayingSound>();
	private static readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
	private static readonly Dictionary<string, float> _groupVolumes = new Dictionary<string, float>();
	private static readonly Dictionary<string, float> _volumeFactors = new Dictionary<string, float>();
	private static readonly Dictionary<string, Tween> _volumeTweens = new Dictionary<string, Tween>();

	/// <summary>
	/// a_loops 0 loops endlessly (music, ambience), otherwise the clip plays once. a_volume -1 means
	/// full volume. The sound fades in over a_fadeIn seconds and starts after a_delay seconds.
	/// </summary>
	public static void playSound(string a_id, int a_loops = 1, float a_volume = -1f, float a_fadeIn = 0f, float a_delay = 0f, float pitch = 1f)
	{
		AudioClip clip = getClip(a_id);
		PlayingSound sound = freeSound();
		sound.id = a_id;
		sound.group = groupOf(a_id);
		sound.volume = a_volume < 0 ? 1f : a_volume;
		sound.fade = a_fadeIn > 0 ? 0f : 1f;
		sound.stopping = false;
		sound.source.clip = clip;
		sound.source.loop = a_loops == 0;
		sound.source.pitch = pitch;
		float length = clip != null ? clip.length : 0f;
		sound.endTime = Time.time + a_delay + length / Mathf.Max(0.01f, Mathf.Abs(pitch));
		applyVolume(sound);

		if (a_delay > 0)
			sound.tween = DOVirtual.DelayedCall(a_delay, () => start(sound, a_fadeIn));
		else
			start(sound, a_fadeIn);
	}

	public static void stopSound(string a_id, float a_fade = 0f)
	{
		foreach (PlayingSound sound in _sounds.ToArray())
			if (sound.id == a_id && inUse(sound))
				stop(sound, a_fade);
	}

	public static void stopGroup(string a_group, float a_fade = 0f)
	{
		foreach (PlayingSound sound in _sounds.ToArray())
			if (inGroup(sound, a_group) && inUse(sound))
				stop(sound, a_fade);
	}

	public static bool isSoundPlaying(string a_id)
	{
		foreach (PlayingSound sound in _sounds)
			if (sound.id == a_id && inUse(sound) && !sound.stopping)
				return true;
		return false;
	}

	/// <summary>
	/// Moves the volume factor of an id or group to a_target over a_duration seconds; -1 moves it
	/// back to full.
	/// </summary>
	public static void changeVolume(string a_name, float a_target, float a_duration)
	{
		if (a_target < 0)
			a_target = 1f;
		Tween running;
		if (_volumeTweens.TryGetValue(a_name, out running) && running != null)
			running.Kill();
		if (a_duration <= 0)
		{
			setVolumeFactor(a_name, a_target);
			return;
		}
		_volumeTweens[a_name] = DOTween.To(() => volumeFactor(a_name), x => setVolumeFactor(a_name, x), a_target, a_duration);
	}

	public static void SetGroupVolume(string a_group, float a_volume)
	{
		_groupVolumes[a_group] = Mathf.Clamp01(a_volume);
		applyAll();
	}

	public static float GetGroupVolume(string a_group)
	{
		float volume;
		return _groupVolumes.TryGetValue(a_group, out volume) ? volume : 1f;
	}

	public static bool isGroupMuted(string a_group)
	{
		return PlayerPrefs.GetInt(muteKey(a_group), 0) == 1;
	}

	public static void MuteGroup(string a_group, bool a_mute)
	{
		PlayerPrefs.SetInt(muteKey(a_group), a_mute ? 1 : 0);
		applyAll();
	}

	public static void ResetMute()
	{
		foreach (string group in new[] { GROUP_MUSIC, GROUP_SFX, GROUP_ALL })
			PlayerPrefs.SetInt(muteKey(group), 0);
		applyAll();
	}

	/// <summary>
	/// Gives the id a new clip; a sound of that id that is playing switches to it at once.
	/// </summary>
	public static void UpdateSoundAudioClip(string a_id, AudioClip a_clip)
	{
		if (a_clip == null)
			return;
		_clips[a_id] = a_clip;
		foreach (PlayingSound sound in _sounds)
		{
			if (sound.id == a_id && inUse(sound) && sound.source.clip != a_clip)
			{
				sound.source.clip = a_clip;
				if (sound.source.isPlaying)
					sound.source.Play();
			}
		}
	}

	private static void start(PlayingSound a_sound, float a_fadeIn)
	{
		if (a_sound.source == null)
			return;
		a_sound.tween = null;
		a_sound.source.Play();
		if (a_fadeIn > 0)
			a_sound.tween = DOTween.To(() => a_sound.fade, x => { a_sound.fade = x; applyVolume(a_sound); }, 1f, a_fadeIn);
	}

	private static void stop(PlayingSound a_sound, float a_fade)
	{
		if (a_sound.tween != null)
			a_sound.tween.Kill();
		a_sound.tween = null;
		if (a_fade <= 0 || !a_sound.source.isPlaying)
		{
			a_sound.source.Stop();
			a_sound.id = null;
			return;
		}
		a_sound.stopping = true;
		a_sound.tween = DOTween.To(() => a_sound.fade, x => { a_sound.fade = x; applyVolume(a_sound); }, 0f, a_fade)
			.OnComplete(() => { a_sound.tween = null; a_sound.stopping = false; a_sound.id = null; if (a_sound.source != null) a_sound.source.Stop(); });
	}

	// A sound slot is in use from playSound until it is stopped or a one-shot has run out.
	private static bool inUse(PlayingSound a_sound)
	{
		if (a_sound.id == null || a_sound.source == null)
			return false;
		if (a_sound.tween != null || a_sound.source.loop)
			return true;
		return a_sound.source.isPlaying && Time.time < a_sound.endTime;
	}

	private static PlayingSound freeSound()
	{
		if (_root == null)
		{
			// The object is gone after a host reset, and so are its sources.
			_root = new GameObject("SoundController");
			Object.DontDestroyOnLoad(_root);
			_sounds.Clear();
		}
		foreach (PlayingSound sound in _sounds)
		{
			if (!inUse(sound))
			{
				sound.source.Stop();
				return sound;
			}
		}
		PlayingSound added = new PlayingSound();
		added.source = _root.AddComponent<AudioSource>();
		added.source.playOnAwake = false;
		_sounds.Add(added);
		return added;
	}

	private static AudioClip getClip(string a_id)
	{
		AudioClip clip;
		if (_clips.TryGetValue(a_id, out clip) && clip != null)
			return clip;
		clip = Resources.Load<AudioClip>("Sounds/" + a_id);
		if (clip == null)
			clip = AudioClip.Create(a_id, 44100, 1, 44100, false);
		_clips[a_id] = clip;
		return clip;
	}

	private static string groupOf(string a_id)
	{
		return a_id == GROUP_MUSIC ? GROUP_MUSIC : GROUP_SFX;
	}

	private static bool inGroup(PlayingSound a_sound, string a_group)
	{
		return a_group == GROUP_ALL || a_sound.group == a_group;
	}

	private static string muteKey(string a_group)
	{
		return "soundMuted_" + a_group;
	}

	private static float volumeFactor(string a_name)
	{
		float factor;
		return _volumeFactors.TryGetValue(a_name, out factor) ? factor : 1f;
	}

	private static void setVolumeFactor(string a_name, float a_factor)
	{
		_volumeFactors[a_name] = a_factor;
		applyAll();
	}

	private static void applyAll()
	{
		foreach (PlayingSound sound in _sounds)
			applyVolume(sound);
	}

	private static void applyVolume(PlayingSound a_sound)
	{
		if (a_sound.source == null || a_sound.id == null)
			return;
		bool muted = isGroupMuted(GROUP_ALL) || isGroupMuted(a_sound.group);
		float factor = volumeFactor(a_sound.id) * (a_sound.group != a_sound.id ? volumeFactor(a_sound.group) : 1f);
		a_sound.source.volume = muted ? 0f : a_sound.volume * a_sound.fade * factor * GetGroupVolume(a_sound.group);
	}
}
