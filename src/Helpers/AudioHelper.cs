/*
 * Loads every audio clip from one resources folder onto a single persistent object, sorts the
 * clips into music, combo and per-type effect sources, and plays them on request. Init must run
 * before the play methods. It clears the three collections, replaces the holder object, reads the
 * saved volumes and applies them. SaveAndRefreshVolumes stores the public volume fields and pushes
 * them to every source through RefreshVolumes. Code that sets those fields directly must call one
 * of these two methods before the change is heard.
 */
using System;
using System.Collections.Generic;
using Assets.Game.Enums;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

namespace Assets.Game.Helpers
{
    public static class AudioHelper
    {
        /// <summary>
        /// Each effect type maps to a pool of sources that share one clip, so PlaySound can start a
        /// copy while another is still sounding.
        /// </summary>
        private static readonly Dictionary<SoundType, List<AudioSource>> _sounds = new Dictionary<SoundType, List<AudioSource>>();
        private static readonly List<AudioSource> _combos = new List<AudioSource>();
        private static readonly List<AudioSource> _musics = new List<AudioSource>();

        private static GameObject _audioObject;

        private static DateTime _prevPlayTime;
        private static int _currentIndex;

        /// <summary>
        /// Linear level from 0 to 1, as AudioSource.volume expects; the 0.5 defaults match the
        /// fallbacks Init uses when reading stored prefs.
        /// </summary>
        public static float SoundVolume = 0.5f;
        public static float MusicVolume = 0.5f;

        public static void SaveAndRefreshVolumes()
        {
            ObscuredPrefs.SetFloat("SoundVolume", SoundVolume);
            ObscuredPrefs.SetFloat("MusicVolume", MusicVolume);

            ObscuredPrefs.Save();

            RefreshVolumes();
        }

        public static void RefreshVolumes()
        {
            foreach (var source in _combos)
            {
                source.volume = SoundVolume;
            }

            foreach (var kvp in _sounds)
            {
                foreach (var source in kvp.Value)
                {
                    source.volume = SoundVolume;
                }
            }
            foreach (var source in _musics)
            {
                // Music stays 0.2 below the slider and is clamped at zero: a slider of 0.5 gives
                // 0.3, and a slider of 0.1 gives 0 rather than -0.1.
                source.volume = Math.Max(0, MusicVolume - 0.2f);
            }
        }

        public static void Init()
        {
            _sounds.Clear();
            _combos.Clear();
            _musics.Clear();
            // Destroying the old holder also removes every AudioSource added to it, so calling
            // Init again does not pile up sources.
            if (_audioObject != null)
            {
                GameObject.Destroy(_audioObject);
            }

            _audioObject = new GameObject("AudioSystem");
            // Keeps the sources alive across scene loads.
            UnityEngine.Object.DontDestroyOnLoad(_audioObject);

            SoundVolume = ObscuredPrefs.GetFloat("SoundVolume", 0.5f);
            MusicVolume = ObscuredPrefs.GetFloat("MusicVolume", 0.5f);

            foreach (var clip in LoadAllClips())
            {
                var source = _audioObject.AddComponent<AudioSource>();
                source.clip = clip;

                // Only a clip named exactly like the Fon enum value loops as music, while combo
                // clips are matched by prefix, so several can be collected in load order.
                if (clip.name == SoundType.Fon.ToString())
                {
                    source.loop = true;
                    _musics.Add(source);
                    continue;
                }
                if (clip.name.StartsWith(SoundType.Combo.ToString()))
                {
                    _combos.Add(source);
                    continue;
                }

                // Enum.Parse throws for a name that matches no SoundType, and Dictionary.Add
                // throws for a type that is already present; in either case the catch skips that
                // clip's pooling.
                try
                {
                    var soundType = (SoundType)Enum.Parse(typeof(SoundType), clip.name);
                    var sources = new List<AudioSource> { source };

                    _sounds.Add(soundType, sources);

                    var count = 0;
                    switch (soundType)
                    {
                        case SoundType.Hit:
                        case SoundType.Boom:
                        case SoundType.BombBoom:
                        case SoundType.ElectroBoom:
                        case SoundType.HitEmpty:
                            // These five types get five extra sources, a pool of six, so up to six
                            // copies can overlap; every other type keeps its single source.
                            count = 5;
                            break;
                    }
                    for (var a = 0; a < count; a++)
                    {
                        source = _audioObject.AddComponent<AudioSource>();
                        source.clip = clip;
                        sources.Add(source);
                    }
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            RefreshVolumes();
        }

        public static void BeginMusic()
        {
            if (_musics.Count > 0)
            {
                // Only the first music source found is started.
                _musics[0].Play();
            }
        }

        private static AudioClip[] LoadAllClips()
        {
            // The clip names returned here decide how Init sorts each clip.
            return Resources.LoadAll<AudioClip>("Audio/SoundMerge");
        }

        public static void PlaySound(SoundType type)
        {
            if (!_sounds.ContainsKey(type))
            {
                return;
            }

            List<AudioSource> sources = _sounds[type];
            for (int a = 0; a < sources.Count; a++)
            {
                AudioSource source = sources[a];
                // If every source in the pool is busy, the loop ends without playing, so the
                // request is dropped rather than restarting a sound.
                if (source.isPlaying)
                {
                    continue;
                }
                source.Play();
                break;
            }
        }

        public static void PlayCombo(int comboIndex)
        {
            // comboIndex counts from 1 and wraps: with 3 combo clips, 1 plays the first, 3 the
            // third and 4 the first again.
            _combos[(comboIndex - 1) % _combos.Count].Play();
        }
    }
}
