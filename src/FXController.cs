/*
 * Runs one pooled effect from start to finish. InitFX plays its sound and restarts every particle
 * system. The effect then finishes either when all systems read stopped in Update or when the
 * fallback timer from SetUp fires. Finishing runs executeCallback, which cancels the timer,
 * invokes the one-shot finish callback, shows the area explosion once, and then either deactivates
 * the object or re-evaluates looping. OnDisable fades the sound and resets the per-run flags so
 * the object can be reused.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using welvalin.core;

public class FXController : MonoBehaviour
{
    public Action OnParticleFinishedEmmiting;
    public CardUI Card;
    [Header("Audio")]
    [SerializeField] welvalin.AudioFile fx_Sound;
    [SerializeField] bool IsLoop;
    [SerializeField] float audioFadeOutTime = 0.50f;
    [SerializeField] float audioFadeInTime = 0.50f;
    [SerializeField] float soundVolume = 0.5f;
    int soundFXId = -1;

    [Header("Area Explosion")]
    [SerializeField]
    public GameObject areaExplosion;
    [Header("Finish")]
    [SerializeField]
    public bool finishOnPlayingFinished;
    public List<E_Row> affectedRows;
    public bool isAreaExplosion;
    private bool AreaShown;

    List<ParticleSystem> particlesList = new List<ParticleSystem>();
    uint timerID;
    int particleTriggeredCount;
    bool firstCheck;

    ParticleSystem _partSys;

    public void SetUp(Action ParticleFinishedEmmitingCallBack)
    {
        OnParticleFinishedEmmiting = ParticleFinishedEmmitingCallBack;
        setTimer();
    }

    public void setCard(CardUI card)
    {
        Card = card;
    }
    public void setTimer(float time = 3)
    {

        // The duration is scaled by the animation multiplier, so the default 3 with a multiplier
        // of 0.5 gives 1.5. The controller is passed as the timer context and read back from it
        // inside the callback.
        timerID = Core.instance.timer.StartTimerId(time * welvalin.util.Singleton<AppLauncher>.instance.TimeMultiplierForAnimations, this, (TimerClass cacheAction) =>
        {
            // The timer has fired, so its id is dropped: stopping it from executeCallback would free
            // its slot for a timer the callback starts, which the spent timer then clears.
            (cacheAction.context as FXController).timerID = 0;
            (cacheAction.context as FXController).executeCallback();
        });
    }

    void Start()
    {
        _partSys = GetComponent<ParticleSystem>();
        var parts = GetComponentsInChildren<ParticleSystem>();
        foreach (var p in parts) particlesList.Add(p);
        particlesList.Add(_partSys);
        checkLoop();
    }

    void PlaySound()
    {
        if (fx_Sound.GetClip() != null)
        {
            // The returned id is stored on fx_Sound, the same object that OnDisable later hands to
            // FadeOutSound.
            soundFXId = welvalin.util.Singleton<SoundsGamePool>.instance.PlayFXSound(fx_Sound.GetClip(), soundVolume, IsLoop);
            fx_Sound.SetId(soundFXId);
        }
    }



    void OnDestroy()
    {
        // A pending timer is stopped so that it cannot call back into a destroyed object.
        stopTimer();
    }

    void Update()
    {
        // The count restarts at zero each frame, so the finish only fires when every listed system
        // reads stopped, which can only happen on the last iteration. While all systems stay
        // stopped it fires again every frame, so each step of executeCallback guards against
        // repeats.
        particleTriggeredCount = 0;
        bool isStopped = false;
        for (int i = 0; i < particlesList.Count; i++)
        {
            if (finishOnPlayingFinished)
            {
                isStopped = !particlesList[i].isPlaying;
            }
            else
            {
                isStopped = !particlesList[i].isEmitting;
            }

            if (isStopped)
            {
                particleTriggeredCount++;
                if (particleTriggeredCount == particlesList.Count)
                {
                    executeCallback();
                }
            }
        }
    }
    public void executeCallback()
    {

        stopTimer();
        checkCallback();
        checkAreaExplosion();
        checkTriggers();

    }

    void stopTimer()
    {
        // Zero means no timer is pending.
        if (timerID != 0)
        {
            Core.instance.timer.StopTimerWithID(timerID);
            timerID = 0;
        }
    }

    void checkLoop()
    {
        // Traced for a non-loop name: Start sets only firstCheck. The first finish, detected
        // through isEmitting, calls this again and sets finishOnPlayingFinished. Update then waits
        // on isPlaying, and the next finish deactivates the object.
        if (name.ToUpper().Contains("LOOP"))
        {
            finishOnPlayingFinished = false; // prevent the fx from automatically desable after all particle system finish emmitting if the return callback wont be triggered or is attached to other event
        }
        else //we check the // finishing onlyif the 2nd try 
        {
            if (firstCheck)
            {
                finishOnPlayingFinished = true;
            }
            else
            {
                firstCheck = true;
            }
        }
    }

    void checkCallback()
    {
        if (OnParticleFinishedEmmiting != null)
        {
            OnParticleFinishedEmmiting();
            // The callback is cleared after one call so repeated finishes don't rerun it; a new
            // one needs SetUp again.
            OnParticleFinishedEmmiting = null;
        }
    }

    void checkAreaExplosion()
    {
        // AreaShown limits this to once per activation; OnDisable clears it.
        if ((isAreaExplosion) && (areaExplosion != null) && (affectedRows.Count > 0) && (!AreaShown))
        {
            GameFXController.Instance.showCastedArea(areaExplosion, affectedRows, null);
            AreaShown = true;
        }
    }

    void checkTriggers()
    {
        if (finishOnPlayingFinished)
        {
            // Deactivating triggers OnDisable, which fades the sound and resets the flags.
            gameObject.SetActive(false);
        }
        else //we check the // finishing onlyif the 2nd try 
        {
            checkLoop();
        }
    }

    void resetScript()
    {
        finishOnPlayingFinished = false;
        particleTriggeredCount = 0;
        AreaShown = false;
        firstCheck = false;
    }

    public void InitFX()
    {
        PlaySound();
        for (int i = 0; i < particlesList.Count; i++)
        {
            // Clear removes leftover particles so each run starts empty.
            particlesList[i].Clear();
            particlesList[i].Play();
        }
    }

    void OnDisable()
    {

        if (fx_Sound.GetClip() != null)
        {
            welvalin.util.Singleton<SoundsGamePool>.instance.FadeOutSound(fx_Sound, audioFadeOutTime, soundVolume);
        }

        // The particle list from Start is kept; only the flags return to their initial state.
        resetScript();
    }
}
