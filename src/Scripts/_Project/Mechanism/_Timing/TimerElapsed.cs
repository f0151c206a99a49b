using UnityEngine;

//! Periodic timer on the game clock (Time.time): ready once every interval.
public class TimerElapsed
{
    protected float Interval;
    protected float LastTime;

    public TimerElapsed(float intervalSec)
    {
        Interval = intervalSec;
        LastTime = Time.time;
    }

    //! True when an interval has passed since the last reset; reset restarts the interval from now.
    public bool IsReady(bool reset = true)
    {
        // the small tolerance keeps 50 steps of 0.02s counting as one second
        if (Time.time - LastTime + 0.0001f < Interval)
            return false;
        if (reset)
            LastTime = Time.time;
        return true;
    }

    //! Restarts the interval as if `elapsed` seconds of it had already passed.
    public void Reset(float elapsed = 0f)
    {
        LastTime = Time.time - elapsed;
    }

    //! The next IsReady returns true at once.
    public void SetNextReady()
    {
        LastTime = Time.time - Interval;
    }
}
