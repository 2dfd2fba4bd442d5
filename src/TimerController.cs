/*
 * Keeps a fixed pool of TimerClass objects created by InitTimerManager, which must run first since
 * the other methods index the list. StartTimer and StartTimerId hand each request to the first
 * inactive timer along with a fresh id. UpdateTimers is meant to be called every frame to advance
 * the timers, and the stop methods return timers to the pool. The controller's isActive flag gates
 * updates for every timer except those started as unpausable.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class TimerController {
	List<TimerClass> timerList;
	public bool isActive = false;
	UInt32 _timerID = 0; //new ID is assigned each new timer. max should be one less than UInt32.Max
	
	#region Methods
	public void InitTimerManager(int amountOfTimers) {
		timerList = new List<TimerClass>();

		for(int i = 0; i < amountOfTimers; i++) {
			TimerClass newTimer = new TimerClass();
			newTimer.isActive = false;
			timerList.Add(newTimer);
		}
	}

	public void DestroyAndCleanUp() {
		int count = timerList.Count;
		for(int i = 0; i < count; i++) {
			if(timerList[i] != null) {
				timerList[i].StopTimer();
				timerList[i].Destroy();
			}
		}
		timerList.Clear();
	}

	/// <summary>
	/// An empty pool from InitTimerManager(0) also reports as not initiated.
	/// </summary>
	public bool CheckIfTimerManagerWasInitiated() {
		if (timerList == null) { return false; }
		if (timerList.Count > 0) { return true; }
		return false;
	}
	
	public void PauseAllTimers(bool theValue) {
		int count = timerList.Count;
		for(int i = 0; i < count; i++) {
			TimerClass elem = timerList[i];
			elem.PauseTimer(theValue);
		}
	}
	
	//stops all the active timers, and makes them available again
	public void StopAllTimers() {
		int count = timerList.Count;
		for(int i = 0; i < count; i++) {
			TimerClass elem = timerList[i];
			elem.StopTimer();
		}
	}
	
	public bool StopTimerWithID(UInt32 timerid) {
		// An id of 0 marks a timer with no id, so it is never matched.
		if (timerid == 0) {
			return false;
		}
		int count = timerList.Count;
		for(int i = 0; i < count; i++) {
			TimerClass elem = timerList[i];
			if (elem.GetTimerID() == timerid) {
				elem.StopTimer();
				return true;
			}
		}
		return false;
	}
	
	public TimerClass GetUnusedTimer() {
		int count = timerList.Count;
		for(int i = 0; i < count; i++) {
			TimerClass elem = timerList[i];
			if (!elem.GetTimerIsActive()) {
				return elem;
			}
		}
		return null;
	}
	
	public void StartTimer(float timerValue, object aContext, Action<TimerClass> newcallback) {
		StartTimer(timerValue, false, aContext, newcallback);
	}
	
	/// <summary>
	/// When every timer is active, no timer starts and the callback never runs, yet an id is still
	/// used up.
	/// </summary>
	public void StartTimer(float timerValue, bool cannotbePaused, object aContext, Action<TimerClass> newcallback) {
		_timerID++;
		// Keeps ids in 1 to UInt32.MaxValue minus 1: from MaxValue minus 1, the increment gives
		// MaxValue, which wraps to 1.
		if (_timerID >= UInt32.MaxValue) {
			_timerID = 1;
		}
		int count = timerList.Count;
		for(int i = 0; i < count; i++) {
			TimerClass elem = timerList[i];
			if (!elem.GetTimerIsActive()) {
				elem.SetContext(null);
				elem.setTimerActionCompletedCallback(null);
				elem.SetContext(aContext);
				elem.setTimerActionCompletedCallback(newcallback);
				elem.StartTimer(timerValue, true, cannotbePaused, _timerID);
				break;
			}
		}
	}
	
	public UInt32 StartTimerId(float timerValue, object aContext, Action<TimerClass> newcallback) {
		return StartTimerId(timerValue,false,aContext,newcallback);
	}
	
	public UInt32 StartTimerId(float timerValue, bool cannotbePaused, object aContext, Action<TimerClass> newcallback) {
		_timerID++;
		if (_timerID >= UInt32.MaxValue) {
			_timerID = 1;
		}
		int count = timerList.Count;
		for(int i = 0; i < count; i++) {
			TimerClass elem = timerList[i];
			if (!elem.GetTimerIsActive()) {
				elem.SetContext(null);
				elem.setTimerActionCompletedCallback(null);
				elem.SetContext(aContext);
				elem.setTimerActionCompletedCallback(newcallback);
				elem.StartTimer(timerValue, true, cannotbePaused, _timerID);
				return _timerID;
			}
		}
		// Started timers never get id 0, so callers can test for 0 to detect a full pool.
		return 0;
	}
	
	public void UpdateTimers() {
		int count = timerList.Count;
		for(int i = 0; i < count; i++) {
			TimerClass elem = timerList[i];
			if (elem != null) {
				// Unpausable timers advance even while the controller's isActive is false.
				if (elem.cannotBePaused) {
					if (elem.isActive) {
						elem.UpdateTimer ();
					}
				} else {
					// The controller's isActive starts false, so pausable timers do not advance
					// until it is set true.
					if (isActive && elem.isActive) {
						elem.UpdateTimer ();
					}
				}
			}
		}
	}	
	#endregion
}
