/*
 * Plays sound effects and music through one AudioManager placed in the scene, which is found by
 * FindObjectOfType on first use and cached in a static field. The static entry points return early
 * when Disable or Ignore is set, except PreloadAllSFX and UnloadSound. They then forward to
 * instance methods that resolve a Sounds id to a clip and volume from the serialized entries.
 * Effects go through sfxSource as one-shots, while the single song slot on songSource can be
 * replaced, stopped at once or faded out by a coroutine. When no AudioManager is found, the calls
 * return without playing anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [Serializable] public class AudioManagerEntry
    {
        public AudioClip Clip;
        /// <summary>
        /// GetClip looks entries up in array order, so when ids are duplicated the first entry
        /// wins.
        /// </summary>
        public Sounds Id;

        [Range(0f, 1f)]
        public float Volume = 1f;
    }

    public static bool Disable;
    public static bool Ignore;

    private static bool HasPreloadedSFX;
    private static AudioManager Instance;

    [SerializeField]
    private AudioManagerEntry[] entriesArray;

    [HideInInspector]
    [SerializeField]
    private AudioSource sfxSource;

    [HideInInspector]
    [SerializeField]
    private AudioSource songSource;

    public static void PlaySFX(Sounds sound)
    {
        if (Disable) return;

        if (Ignore) return;

        AudioManager audioManager = GetInstance();

        if (audioManager != null)
        {
            audioManager.InternalPlaySFX(sound);
        }
    }

    public static void PlaySong(Sounds sound,bool loop = true , bool restart = false)
    {
        if (Disable) return;

        if (Ignore) return;

        AudioManager audioManager = GetInstance();

        if (audioManager != null)
        {
            audioManager.InternalPlaySong(sound , loop , restart);
        }
    }

    public static void PreloadAllSFX()
    {
        // Runs at most once per session. Every clip whose name does not contain the lowercase text
        // "song" has its data loaded ahead of use.
        if (HasPreloadedSFX) return;

        HasPreloadedSFX = true;
        AudioManager audioManager = GetInstance();

        if (audioManager != null)
        {
            foreach (AudioManagerEntry entry in audioManager.entriesArray)
            {
                AudioClip clip = entry.Clip;
                if (clip != null && !clip.name.Contains("song"))
                {
                    clip.LoadAudioData();
                }
            }
        }
    }

    public static void StopSong(bool fadeout = true , Action callback = null)
    {
        if (Disable) return;

        if (Ignore) return;

        AudioManager audioManager = GetInstance();

        if (audioManager != null)
        {
            audioManager.InternalStopSong(fadeout, callback);
        }
    }

    public static void UnloadSound(Sounds sound)
    {
        AudioManager audioManager = GetInstance();

        if (audioManager != null)
        {
            audioManager.InternalUnloadSound(sound);
        }
    }

    private static AudioManager GetInstance()
    {
        if (Instance != null)
        {
            return Instance;
        }

        // FindObjectOfType is retried on each call until an AudioManager is found, and after that
        // the cached one is reused.
        Instance = FindObjectOfType<AudioManager>();
        return Instance;
    }

    private IEnumerator FadeOutCoroutine(Action callback)
    {
        // Lowers the volume by the frame's deltaTime, so by about one unit per second: a song at
        // 0.6 fades in roughly 0.6 s. Once the volume drops to 0.01 or below, the song is stopped
        // and cleared, and then the callback runs.
        while (songSource.volume > 0.01f)
        {
            float volume = Mathf.Max(songSource.volume - ((Time.deltaTime / 1f)), 0f);
            songSource.volume = volume;
            yield return null;
        }

        songSource.Stop();
        songSource.clip = null;

        if (callback != null)
        {
            callback();
        }
    }

    private AudioClip GetClip(Sounds sound, out float volume)
    {
        foreach (AudioManagerEntry entry in entriesArray)
        {
            if (entry.Id == sound)
            {
                volume = entry.Volume;
                return entry.Clip;
            }
        }

        // When no entry matches, the result is a null clip and volume 1, and callers then play
        // nothing.
        volume = 1;
        return null;
    }

    private void InternalPlaySFX(Sounds sound)
    {
        float volume;

        AudioClip clip = GetClip(sound, out volume);

        if (clip != null)
        {
            // PlayOneShot lets effects overlap on the one source without cutting each other off.
            sfxSource.PlayOneShot(clip, volume);
        }
    }

    private void InternalPlaySong(Sounds sound, bool loop, bool restart)
    {
        float volume;

        AudioClip clip = GetClip(sound, out volume);

        if (clip != null)
        {
            // Asking again for the playing clip does not restart it unless restart is set or it is
            // fading out (its volume below the entry's); StopAllCoroutines cancels a fade that
            // would otherwise stop the new track.
            if (restart || (songSource.clip != clip) || (songSource.volume != volume))
            {
                StopAllCoroutines();
                songSource.Stop();
                songSource.volume = volume;
                songSource.clip = clip;
                songSource.loop = loop;
                songSource.Play();
            }
        }
    }

    private void InternalStopSong(bool fadeout, Action callback)
    {
        // Cancels any fade in progress first, so that fade's callback never runs and only the
        // callback given here does.
        StopAllCoroutines();

        if (fadeout)
        {
            // With nothing playing there is nothing to fade, so the callback runs at once.
            if (songSource.clip != null && songSource.isPlaying)
            {
                StartCoroutine(FadeOutCoroutine(callback));
            }
            else if (callback != null)
            {
                callback();
            }
        }
        else
        {
            songSource.Stop();
            songSource.clip = null;

            if (callback != null)
            {
                callback();
            }
        }
    }

    private void InternalUnloadSound(Sounds sound)
    {
        float volume;

        AudioClip clip = GetClip(sound, out volume);

        if (clip != null)
        {
            // Only loaded clips are unloaded, and anything in another load state is left as is.
            if (clip.loadState == AudioDataLoadState.Loaded)
            {
                clip.UnloadAudioData();
            }
        }
    }
}
