/*
 * Keeps audio state only as bookkeeping: the current music clip and its volume, plus sound clips
 * and volumes under rising ids. Nothing here plays a clip through an AudioSource. FadeMusic is a
 * coroutine the caller must run, and it changes musicVolume once per frame. A fade gives way to
 * any later change of music. Switching music or sounds off drops what is kept, and later fade-ins
 * and plays then do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace welvalin.audio
{
    /// <summary>
    /// Keeps what is playing: one music track with its volume, and sounds by id. Music and sounds
    /// switched off keep nothing playing.
    /// </summary>
    public class SoundManager
    {
        private readonly List<AudioClip> loadedMusic = new List<AudioClip>();
        private readonly Dictionary<int, AudioClip> sounds = new Dictionary<int, AudioClip>();
        private readonly Dictionary<int, float> soundVolumes = new Dictionary<int, float>();
        private AudioClip music;
        private float musicVolume;
        private int lastSoundId;
        private bool _musicActive = true;
        private bool _soundsActive = true;

        public bool musicActive
        {
            get { return _musicActive; }
            set { _musicActive = value; if (!value) music = null; }
        }

        public bool soundsActive
        {
            get { return _soundsActive; }
            set { _soundsActive = value; if (!value) sounds.Clear(); }
        }

        public void LoadMusic(AudioClip clip, float volume)
        {
            if (clip != null && !loadedMusic.Contains(clip))
                loadedMusic.Add(clip);
        }

        public IEnumerator FadeMusic(float fadeTime, AudioClip clip, float volume, bool restart, Fade fade)
        {
            if (fade == Fade.In)
            {
                if (!musicActive)
                    yield break;
                music = clip;
            }
            // A fade-out starts from the current volume. A fade-in that was cut short therefore
            // fades out from the level it reached.
            float from = fade == Fade.In ? 0 : musicVolume;
            float to = fade == Fade.In ? volume : 0;
            // The loop stops early once music is no longer clip, so a later fade-in of another
            // clip, StopAllAudio or switching music off ends this fade. Example: with fadeTime 2,
            // volume 0.8 and a fade in, musicVolume is 0.2 at t = 0.5.
            for (float t = 0; t < fadeTime && music == clip; t += Time.deltaTime)
            {
                musicVolume = Mathf.Lerp(from, to, t / fadeTime);
                yield return null;
            }
            // This is skipped when the fade was superseded, so the volume of the newer track is
            // not overwritten.
            if (music == clip)
            {
                musicVolume = to;
                if (fade == Fade.Out)
                    music = null;
            }
        }

        public bool CheckIsMusicPlaying(AudioClip clip)
        {
            return clip != null && music == clip;
        }

        public AudioClip GetMusicPlaying()
        {
            return music;
        }

        public float GetMusicLength(AudioClip clip)
        {
            return clip.length;
        }

        public void PlaySound(AudioClip clip, float volume)
        {
            PlaySoundWithId(clip, volume, false);
        }

        public int PlaySoundWithId(AudioClip clip, float volume, bool loop)
        {
            if (!soundsActive)
                return -1;
            // Ids start at 1 and are never reused. A return of -1 means sounds are off.
            lastSoundId++;
            sounds[lastSoundId] = clip;
            soundVolumes[lastSoundId] = volume;
            return lastSoundId;
        }

        public void StopAllAudio()
        {
            music = null;
            sounds.Clear();
        }

        public void StopSoundWithId(AudioFile file)
        {
            sounds.Remove(file.id);
        }

        public void FadeInSound(float fadeTime, AudioFile file, float volume)
        {
            FadeInSound(fadeTime, file.id, volume);
        }

        public void FadeInSound(float fadeTime, int id, float volume)
        {
            if (sounds.ContainsKey(id))
                soundVolumes[id] = volume;
        }

        public void FadeOutSound(float fadeTime, AudioFile file, float volume)
        {
            FadeOutSound(fadeTime, file.id, volume);
        }

        public void FadeOutSound(float fadeTime, int id, float volume)
        {
            sounds.Remove(id);
        }
    }
}
