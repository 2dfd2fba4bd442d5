/*
 * Acts as the game's music and sound-effect front end over Core.instance.sound. InitLoadAllSounds
 * must run first: it indexes the inspector-assigned effect clips by name and preloads every music
 * clip at musicVolume. Effect calls look up the pooled clip by the given clip's name and do
 * nothing while the user's FX preference is off. Music calls check the MusicActivated preference
 * and mostly skip a track that is already playing. In-game music chains itself through a timer
 * whose id is kept so that the final-bout music can cancel it.
 */
using UnityEngine;
using System.Collections.Generic;
using welvalin.core;
using welvalin.util;
using welvalin;

public class SoundsGamePool : Singleton<SoundsGamePool>
{
    [Header("Music")]
    [SerializeField]
    private AudioClip menu = null;
    [SerializeField]
    private AudioClip MusicOnboarding = null;
    [SerializeField]
    private List<AudioClip> gameMusic = null;
    [SerializeField]
    private List<AudioClip> gameMusicFinalBout = null;
    /// <summary>
    /// The submenu tracks map as follows: PlaySubmenu1 uses randomDecks, 2 and 3 use the collection
    /// clips, 4 and 5 use the store clips, and 6 uses randomDecks2.
    /// </summary>
    [SerializeField]
    private AudioClip randomDecks;
    [SerializeField]
    private AudioClip randomDecks2;
    [SerializeField]
    private AudioClip randomCollection1;
    [SerializeField]
    private AudioClip randomCollection2;
    [SerializeField]
    private AudioClip randomStore1;
    [SerializeField]
    private AudioClip randomStore2;
    [Header("Audio paths")]
    [SerializeField]
    private string audioPath;
    [SerializeField]
    private float musicVolume = 0.5f;
    [SerializeField]
    private float soundsVolume = 0.5f;

    [Header("Sounds")]
    [SerializeField]
    private List<AudioClip> allAudios = new List<AudioClip>();

    //variable to store the timer class
    private uint _timerGameMusic;

    /// <summary>
    /// Maps a clip name to its clip, and every effect lookup goes through it.
    /// </summary>
    Dictionary<string, AudioClip> _audioFiles = new Dictionary<string, AudioClip>();

    protected override void Initialize()
    {
        base.Initialize();
    }

    public override void OnDestroy()
    {
        // Both collections end up null, so no effect can be loaded or played through this pool
        // afterwards.
        _audioFiles.Clear();
        allAudios.Clear();
        _audioFiles = null;
        allAudios = null;
    }

    /// <summary>
    /// Loads all sounds contained in the "allAudios" list so that they can be played during the game
    /// </summary>
    public void InitLoadAllSounds()
    {
        for (int i = 0; i < allAudios.Count; i++)
        {
            if (allAudios[i] != null)
            {
                // Dictionary.Add throws on a duplicate key, so two clips with the same name stop
                // loading at the second one.
                _audioFiles.Add(allAudios[i].name, allAudios[i]);
            }
        }

        // After this, the clips live only in _audioFiles, and calling the method again loads no
        // effects but preloads the music again.
        allAudios.Clear();

        Core.instance.sound.LoadMusic(menu, musicVolume);
        for (int i = 0; i < gameMusic.Count; i++)
        {
            Core.instance.sound.LoadMusic(gameMusic[i], musicVolume);
        }
        for (int i = 0; i < gameMusicFinalBout.Count; i++)
        {
            Core.instance.sound.LoadMusic(gameMusicFinalBout[i], musicVolume);
        }

        Core.instance.sound.LoadMusic(randomDecks, musicVolume);
        Core.instance.sound.LoadMusic(randomCollection1, musicVolume);
        Core.instance.sound.LoadMusic(randomCollection2, musicVolume);
        Core.instance.sound.LoadMusic(randomStore1, musicVolume);
        Core.instance.sound.LoadMusic(randomStore2, musicVolume);
        Core.instance.sound.LoadMusic(randomDecks2, musicVolume);
    }

    /// <summary>
    /// Get Function of an audio clip
    /// </summary>
    private AudioClip GetAudio(AudioClip audio)
    {
        // Matches by name only, so any clip whose name equals a pooled one resolves to the pooled
        // clip, and a clip that was never pooled gives null.
        if (audio != null)
        {
            AudioClip outSound = null;
            _audioFiles.TryGetValue(audio.name, out outSound);
            return outSound;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Method to play a sound
    /// </summary>
    public void PlaySound(AudioClip sound, float volume = 0)
    {
        if (UserDataController.instance.userPreferences.FXEffectsActivated)
        {
            AudioClip clip = GetAudio(sound);

            if (clip != null)
            {
                // A volume of 0 means "use the default". For example, PlaySound(clip) plays at 0.5
                // and PlaySound(clip, 0.8f) plays at 0.8.
                Core.instance.sound.PlaySound(clip, volume == 0 ? soundsVolume : volume);
            }
            else
            {
                // Reached when the clip was not in allAudios at load time.
                Debug.LogError("sound NOT found in the pool " + sound.name);
            }
        }
    }
    
    /// <summary>
    /// Method to play a sound with index clip
    /// </summary>
    public int PlayFXSound(AudioClip sound, float volume = 0, bool isLoop = false)
    {
        if (UserDataController.instance.userPreferences.FXEffectsActivated)
        {
            AudioClip clip = GetAudio(sound);

            if (clip != null)
            {
                // Returns the id that the sound system uses for later stop and fade calls. The
                // method returns -1 when effects are off or the clip is missing.
                return Core.instance.sound.PlaySoundWithId(clip, volume == 0 ? soundsVolume : volume, isLoop);
            }
            else
            {
                Debug.LogError("sound NOT found in the pool " + sound.name);
            }
        }
        return -1;
    }

    public void StopAllAudio()
    {
        Core.instance.sound.StopAllAudio();
    }

    /// <summary>
    /// Method to stop a sound with index clip
    /// </summary>
    public void StopFXSound(AudioFile audioclip)
    {
        // The FX preference also gates stopping and fading, so these calls do nothing while
        // effects are off.
        if (UserDataController.instance.userPreferences.FXEffectsActivated)
        {
            Core.instance.sound.StopSoundWithId(audioclip);
        }
    }

    public void FadeInSound(AudioFile audioclip, float fadeTime, float volume)
    {
        if (UserDataController.instance.userPreferences.FXEffectsActivated)
        {
            Core.instance.sound.FadeInSound(fadeTime, audioclip, volume);
        }
    }

    public void FadeInSound(Fade type, int id, float fadeTime, float volume)
    {
        if (UserDataController.instance.userPreferences.FXEffectsActivated)
        {
            Core.instance.sound.FadeInSound(fadeTime, id, volume);
        }
    }

    public void FadeOutSound(AudioFile audioclip, float fadeTime, float volume)
    {
        if (UserDataController.instance.userPreferences.FXEffectsActivated)
        {
            Core.instance.sound.FadeOutSound(fadeTime, audioclip, volume);
        }
    }

    public void FadeOutSound(int id, float fadeTime, float volume)
    {
        if (UserDataController.instance.userPreferences.FXEffectsActivated)
        {
            Core.instance.sound.FadeOutSound(fadeTime, id, volume);
        }
    }

    /// <summary>
    /// Method to stop the music
    /// </summary>
    public void stopMusic(float fadeTime = 0.2f)
    {
        // Fades out whatever music is current, not only tracks from this pool.
        AudioClip oldMusic = Core.instance.sound.GetMusicPlaying();
        if (oldMusic != null)
        {
            StartCoroutine(Core.instance.sound.FadeMusic(fadeTime, oldMusic, musicVolume, false, Fade.Out));
        }
    }

    public void PlayMenuMusic(float fadeTime)
    {
        // The playing check keeps a repeated call from restarting the menu track.
        if (UserDataController.instance.userPreferences.MusicActivated && !Core.instance.sound.CheckIsMusicPlaying(menu))
        {
            StartCoroutine(Core.instance.sound.FadeMusic(fadeTime, menu, musicVolume, false, Fade.In));
        }
    }

    public void PlaySubmenu1(float fadeTime)
    {
        if (UserDataController.instance.userPreferences.MusicActivated && !Core.instance.sound.CheckIsMusicPlaying(randomDecks))
        {
            StartCoroutine(Core.instance.sound.FadeMusic(fadeTime, randomDecks, musicVolume, false, Fade.In));
        }

    }
    public void PlaySubmenu2(float fadeTime)
    {
        if (UserDataController.instance.userPreferences.MusicActivated && !Core.instance.sound.CheckIsMusicPlaying(randomCollection1))
        {
            StartCoroutine(Core.instance.sound.FadeMusic(fadeTime, randomCollection1, musicVolume, false, Fade.In));
        }

    }
    public void PlaySubmenu3(float fadeTime)
    {
        if (UserDataController.instance.userPreferences.MusicActivated && !Core.instance.sound.CheckIsMusicPlaying(randomCollection2))
        {
            StartCoroutine(Core.instance.sound.FadeMusic(fadeTime, randomCollection2, musicVolume, false, Fade.In));
        }

    }

    public void PlaySubmenu4(float fadeTime)
    {
        if (UserDataController.instance.userPreferences.MusicActivated && !Core.instance.sound.CheckIsMusicPlaying(randomStore1))
        {
            StartCoroutine(Core.instance.sound.FadeMusic(fadeTime, randomStore1, musicVolume, false, Fade.In));
        }

    }

    public void PlaySubmenu5(float fadeTime)
    {
        if (UserDataController.instance.userPreferences.MusicActivated && !Core.instance.sound.CheckIsMusicPlaying(randomStore2))
        {
            StartCoroutine(Core.instance.sound.FadeMusic(fadeTime, randomStore2, musicVolume, false, Fade.In));
        }

    }
    public void PlaySubmenu6(float fadeTime)
    {
        if (UserDataController.instance.userPreferences.MusicActivated && !Core.instance.sound.CheckIsMusicPlaying(randomDecks2))
        {
            StartCoroutine(Core.instance.sound.FadeMusic(fadeTime, randomDecks2, musicVolume, false, Fade.In));
        }

    }

    public void PlayGameMusic(float fadeTime)
    {
        if (UserDataController.instance.userPreferences.MusicActivated)
        {
            // Always starts the first game track and schedules no follow-up, so only
            // PlayRandomGameMusic keeps music rotating.
            StartCoroutine(Core.instance.sound.FadeMusic(fadeTime, gameMusic[0], musicVolume, false, Fade.In));
        }
    }

    public void PlayEndBoutGameMusic(float fadeTime)
    {
        if (UserDataController.instance.userPreferences.MusicActivated)
        {
            // Cancels the pending random-track switch first, so it cannot start a game track over
            // the final-bout music.
            Core.instance.timer.StopTimerWithID(_timerGameMusic);

            // Only the first game track found playing is faded out.
            for (int i = 0; i < gameMusic.Count; i++)
            {
                if (Core.instance.sound.CheckIsMusicPlaying(gameMusic[i]))
                {
                    StartCoroutine(Core.instance.sound.FadeMusic(fadeTime, gameMusic[i], musicVolume, false, Fade.Out));
                    break;
                }
            }

            StartCoroutine(Core.instance.sound.FadeMusic(fadeTime, gameMusicFinalBout[0], musicVolume, false, Fade.In));

        }
    }


    public void PlayRandomGameMusic(float fadeTime)
    {
        if (UserDataController.instance.userPreferences.MusicActivated)
        {
            // Stays -1 when no game track is playing, so any index is accepted.
            int oldClipIndex = -1;
            for (int i = 0; i < gameMusic.Count; i++)
            {
                if (Core.instance.sound.CheckIsMusicPlaying(gameMusic[i]))
                {
                    StartCoroutine(Core.instance.sound.FadeMusic(fadeTime, gameMusic[i], musicVolume, false, Fade.Out));
                    oldClipIndex = i;
                    break;
                }
            }

            int index = Random.Range(0, gameMusic.Count);
            // Rerolls until the pick differs from the current track. For example, with 3 tracks
            // and index 1 playing, Range(0,3) gives 0 to 2 and 1 is rejected. With a single track
            // the loop is skipped and the same track restarts.
            while (index == oldClipIndex && gameMusic.Count > 1)
            {
                index = Random.Range(0, gameMusic.Count);
            }
            
            StartCoroutine(Core.instance.sound.FadeMusic(fadeTime, gameMusic[index], musicVolume, false, Fade.In));
            // The timer length is the clip length scaled by the animation time multiplier, so a
            // 120 s clip with a multiplier of 1 waits 120 s.
            float lengthFinalSong = Core.instance.sound.GetMusicLength(gameMusic[index]);
            // The callback casts its context back and calls this method again with the same fade
            // time. This repeats until PlayEndBoutGameMusic stops the timer or music is turned
            // off.
            _timerGameMusic = Core.instance.timer.StartTimerId(lengthFinalSong * AppLauncher.instance.TimeMultiplierForAnimations, this, (cacheAction) =>
            {
                (cacheAction.context as SoundsGamePool).PlayRandomGameMusic(fadeTime);

            });
        }
    }
    [ContextMenu("LoadAllAudio")]
    void LoadAllAudio()
    {
    }
}
