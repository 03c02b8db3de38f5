/*
 * Measures game-time seconds since the last Reset; AddTime moves the start back, and IsAbove tests
 * a threshold and can restart. Before any Reset, time counts from zero.
 */
using UnityEngine;

public class Timer {

	float _current;
	float _last;
	
	public Timer(){
		_current = 0;
		_last = 0;
	}
	
	public void Reset(){
		_last = _current = Time.time;
	}
	
	public float GetTime() {
		_current = Time.time;
		return _current - _last;
	}


	/// <summary>Counts seconds more (or fewer, when negative) as already passed.</summary>
	public void AddTime(float seconds) {
		_last -= seconds;
	}

    public bool IsAbove(float seconds, bool autoReset = false)
    {
        if (GetTime() >= seconds) { if (autoReset) Reset(); return true; }
		
        return false;
    } 
}
