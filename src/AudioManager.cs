/*
 * Plays the game's four sounds through one shared AudioSource, made on the first play and kept
 * across scene loads; each play applies the current volume before its one-shot, so SetVolume takes
 * effect from the next sound.
 */
using UnityEngine;

namespace AUDIO
{
    /// <summary>
    /// Plays the game's sounds at one volume; 0 is silent.
    /// </summary>
    public static class AudioManager
    {
        public static float volume = 1;
        public static AudioSource source { get; private set; }

        public static void SetVolume(float level)
        {
            volume = level;
        }

        public static void PlayUITapSound()
        {
            play("tap");
        }

        public static void PlayWin()
        {
            play("win");
        }

        public static void PlayDrop()
        {
            play("drop");
        }

        public static void PlayBlocked()
        {
            play("blocked");
        }

        static void play(string clipName)
        {
            if (source == null)
            {
                source = new GameObject("Audio").AddComponent<AudioSource>();
                Object.DontDestroyOnLoad(source.gameObject);
            }
            source.volume = volume;
            // The clip is loaded by name each time; the host registers tap, win, drop and blocked
            // under these names.
            source.PlayOneShot(Resources.Load<AudioClip>(clipName));
        }
    }
}
