using System.Collections.Generic;
using UnityEngine;

namespace CyroNix.Utility
{
    /// <summary>
    /// Plays background music and sound effects by clip name on a host object that survives
    /// scene loads. One BGM plays at a time; each SFX takes a free source, optionally after a
    /// delay. Volumes are 0 to 1 and apply to what is playing as well.
    /// </summary>
    public static class AudioManager
    {
        private static GameObject audioHost;
        private static AudioSource bgmSource;
        private static List<AudioSource> sfxSources = new List<AudioSource>();
        private static Dictionary<AudioSource, float> sfxClipVolumes = new Dictionary<AudioSource, float>();
        private static Dictionary<string, AudioClip> clips = new Dictionary<string, AudioClip>();
        private static float bgmVolume = 1f;
        private static float sfxVolume = 1f;

        public static void InitializeAudioManager()
        {
            if (audioHost != null)
                return;

            audioHost = new GameObject("AudioManager");
            Object.DontDestroyOnLoad(audioHost);
            bgmSource = audioHost.AddComponent<AudioSource>();
            bgmSource.volume = bgmVolume;
            sfxSources.Clear();
            sfxClipVolumes.Clear();
        }

        public static void SetBGMVolume(float volume)
        {
            bgmVolume = Mathf.Clamp01(volume);
            if (bgmSource != null)
                bgmSource.volume = bgmVolume;
        }

        public static void SetSFXVolume(float volume)
        {
            sfxVolume = Mathf.Clamp01(volume);
            foreach (AudioSource source in sfxSources)
            {
                source.volume = sfxVolume * sfxClipVolumes[source];
            }
        }

        public static void PlayBGM(string clipName, bool loop = false)
        {
            InitializeAudioManager();
            bgmSource.clip = GetClip(clipName);
            bgmSource.loop = loop;
            bgmSource.volume = bgmVolume;
            bgmSource.Play();
        }

        public static void StopBGM()
        {
            if (bgmSource != null)
                bgmSource.Stop();
        }

        public static void PlaySFX(string clipName, float delay = 0f, float volume = 1f, bool isLooped = false)
        {
            InitializeAudioManager();
            AudioSource source = sfxSources.Find(s => !s.isPlaying);
            if (source == null)
            {
                source = audioHost.AddComponent<AudioSource>();
                sfxSources.Add(source);
            }
            sfxClipVolumes[source] = volume;
            source.clip = GetClip(clipName);
            source.loop = isLooped;
            source.volume = sfxVolume * volume;
            source.PlayDelayed(delay);
        }

        public static void StopSFX()
        {
            foreach (AudioSource source in sfxSources)
            {
                source.Stop();
            }
        }

        /// <summary>
        /// Clips are kept by name; the art pipeline supplies none here, so each is a blank clip.
        /// </summary>
        private static AudioClip GetClip(string clipName)
        {
            AudioClip clip;
            if (!clips.TryGetValue(clipName, out clip) || clip == null)
            {
                clip = AudioClip.Create(clipName, 1, 1, 44100, false);
                clips[clipName] = clip;
            }
            return clip;
        }
    }
}
