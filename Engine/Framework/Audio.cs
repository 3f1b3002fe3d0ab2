using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Plays sounds and music by group and name. No sound is made: a played sound is a live
/// SoundObject for its length (looped music until stopped). Lengths and the singleton flag come
/// from Resources/Audio/Sounds.txt ("Group/name = seconds [singleton]"); other sounds last a second.
/// Sounds are not played while OptionsData's sound switch is off; music plays muted while the
/// music switch is off.
/// </summary>
public class AudioManager
{
    public class Sound
    {
        public string group, name;
        public float length = 1f;
        public bool singleton, preloaded;

        public void Preload() { preloaded = true; }
    }

    public class PlayList
    {
        public SoundObject.SoundObjectReference CurPlaying = SoundObject.SoundObjectReference.Empty;
    }

    readonly Dictionary<string, Sound> sounds = new Dictionary<string, Sound>();
    GameObject root;

    public PlayList CurrentPlayList { get; } = new PlayList();

    public AudioManager()
    {
        string path = Path.Combine(AppContext.BaseDirectory, "Resources", "Audio", "Sounds.txt");
        if (File.Exists(path))
            foreach (string line in File.ReadAllLines(path))
            {
                string[] kv = line.Split('=');
                string[] key = kv[0].Trim().Split('/');
                if (kv.Length != 2 || key.Length != 2 || line.StartsWith("#"))
                    continue;
                string[] val = kv[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                var s = GetSound(key[0], key[1]);
                s.length = float.Parse(val[0], System.Globalization.CultureInfo.InvariantCulture);
                s.singleton = Array.IndexOf(val, "singleton") > 0;
            }
    }

    public Sound GetSound(string group, string name)
    {
        Sound s;
        if (!sounds.TryGetValue(group + "/" + name, out s))
            sounds[group + "/" + name] = s = new Sound { group = group, name = name };
        return s;
    }

    /// <summary>Plays the sound once; a singleton sound that is still playing is not started again.</summary>
    public SoundObject.SoundObjectReference PlaySoundInGroup(string group, string name)
    {
        if (string.IsNullOrEmpty(name) || !OptionsData.Instance.SoundEnabled)
            return SoundObject.SoundObjectReference.Empty;
        return Play(GetSound(group, name), false, false);
    }

    /// <summary>Stops the music that plays and plays this one instead (with keepIfSame, the same music goes on).</summary>
    public SoundObject.SoundObjectReference PlayMusicInterruptive(Sound s, bool loop, float fadeIn = 0f, float fadeOut = 0f, bool keepIfSame = false)
    {
        var cur = CurrentPlayList.CurPlaying;
        if (cur.IsAlive)
        {
            if (keepIfSame && cur.Reference.Sound == s)
                return cur;
            cur.Reference.Stop();
        }
        return CurrentPlayList.CurPlaying = Play(s, loop, true);
    }

    SoundObject.SoundObjectReference Play(Sound s, bool loop, bool music)
    {
        if (s.singleton)
            foreach (var playing in Root.GetComponentsInChildren<SoundObject>())
                if (playing.Sound == s && !playing.stopped)
                    return new SoundObject.SoundObjectReference(playing);
        var so = new GameObject(s.group + "/" + s.name).AddComponent<SoundObject>();
        so.transform.parent = Root.transform;
        so.Sound = s;
        so.loop = loop;
        so.music = music;
        so.endTime = Time.unscaledTime + s.length;
        so.mute = music && !OptionsData.Instance.MusicEnabled;
        return new SoundObject.SoundObjectReference(so);
    }

    GameObject Root
    {
        get { return root != null ? root : (root = new GameObject("AudioManager")); }
    }
}

/// <summary>A playing sound: it lives for its sound's length (looped ones until stopped).</summary>
public class SoundObject : MonoBehaviour
{
    /// <summary>A handle on a playing sound; it stops being alive when the sound ends.</summary>
    public class SoundObjectReference
    {
        public static readonly SoundObjectReference Empty = new SoundObjectReference(null);

        public SoundObjectReference(SoundObject reference) { Reference = reference; }

        public SoundObject Reference { get; }

        public bool IsAlive { get { return Reference != null && !Reference.stopped; } }
    }

    public AudioManager.Sound Sound;
    public bool loop, music, mute;
    internal float endTime;
    internal bool stopped;

    void Update()
    {
        if (music)
            mute = !OptionsData.Instance.MusicEnabled;
        if (!loop && Time.unscaledTime >= endTime)
            Stop();
    }

    public void Stop()
    {
        if (stopped)
            return;
        stopped = true;
        Destroy(gameObject);
    }
}

public static partial class InstancesManager
{
    static AudioManager audioManager;

    public static AudioManager AudioManager
    {
        get { return audioManager ?? (audioManager = new AudioManager()); }
    }
}

public static class AudioGroups
{
    public const string Sounds = "Sounds";
}

public static class Sounds
{
    public const string tower_down = "tower_down";
}
