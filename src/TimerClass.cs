/*
 * A single reusable countdown measured against Unity's Time.time. StartTimer records the start
 * moment and the wait, and the owner then calls UpdateTimer each frame. Once the wait has elapsed,
 * the stored callback runs with the timer itself, and the timer stops, clearing its id, context
 * and callback. PauseTimer switches the timer off and on, unless it was started as unpausable.
 */
using UnityEngine;
using System;

public class TimerClass {
	private float timer = 0;
	private float waitingTime = 2.0f;
	
	private UInt32 idTimer = 0; //0 means this timer is not in use or we don't need id for it
	
	public bool cannotBePaused {get; private set;}
	public bool isActive = false;
	private bool isPaused = false;
	public object context {get; set;}

	public Action<TimerClass> cachedDelegateAction = null;
	
	#region Methods
	public void SetContext(object aContext) {
		context = aContext;
	}
	
	public void setTimerActionCompletedCallback(Action<TimerClass> newcallback) {
	    cachedDelegateAction = newcallback;
	}
	
	public bool GetTimerIsActive() { return isActive; }
	

	public float GetTimerValue ()  { return timer; }
	
	public UInt32 GetTimerID() { return idTimer; }
	
	public float GetWaitingTimer() { return waitingTime; }

	public void Destroy() {
		SetContext(null);
		setTimerActionCompletedCallback(null);
	}	
	
	/// <summary>
	/// Pausing only affects an active timer, and unpausing only revives a timer this method paused,
	/// so a stopped timer stays stopped; the start time is not moved, so elapsed time keeps
	/// counting while paused.
	/// </summary>
	public void PauseTimer(bool thePause) {
		if (cannotBePaused) return;
		if (thePause) {
			if (isActive) { isActive = false; isPaused = true; }
		} else if (isPaused) {
			isActive = true;
			isPaused = false;
		}
	}
	
	/// <summary>
	/// Each overload resets the start to the current Time.time, so calling it on a running timer
	/// restarts the countdown from now.
	/// </summary>
	public void StartTimer (float waitValue, bool _isActive, bool _cannotbePaused, UInt32 timerid) {
		isPaused = false;
		waitingTime = waitValue;
		timer = Time.time;
		cannotBePaused = _cannotbePaused;
		isActive = _isActive;
		idTimer = timerid;
	}

	public void StartTimer (float waitValue, bool _isActive, UInt32 timerid) {
		isPaused = false;
		waitingTime = waitValue;
		timer = Time.time;
		isActive = _isActive;
		idTimer = timerid;
		cannotBePaused = false;
	}

	public void StartTimer (float waitValue, bool _isActive) {
		isPaused = false;
		waitingTime = waitValue;
		timer = Time.time;
		isActive = _isActive;
		idTimer = 0;
		cannotBePaused = false;
	}
	
	public void StopTimer() {
		isPaused = false;
		waitingTime = 999990;
		timer = Time.time;
		idTimer = 0;
		SetContext(null);
		setTimerActionCompletedCallback(null);
		isActive = false;
		cannotBePaused = false;
	}

	public void UpdateTimer() {
		if (isActive) {
			float deltaTime = Time.time - timer;
			// Example: started at Time.time 10 with a wait of 2, it fires on the first update at
			// or after 12.0.
			if (deltaTime >= waitingTime) {
				//reset our interval
				timer = Time.time;
				//execute
				if (cachedDelegateAction != null) {
					// The callback runs before StopTimer, so it can still read the context and id.
					cachedDelegateAction(this);
				}
				//stop our timer
				StopTimer();
			}
		}
	}

	#endregion
}
