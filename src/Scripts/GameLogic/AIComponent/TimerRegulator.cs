using UnityEngine;

//! Limits how often an AI task runs (Buckland's regulator): `updatesPerSecond` times a second on the game clock,
//! 0 = every call, negative = never. With HasRandomPeriod each period is varied a little, so that many bots
//! created at once do not all think in the same frame.
public class TimerRegulator
{
    protected float UpdatePeriod;
    protected float NextUpdateTime;

    public bool HasRandomPeriod { get; set; }

    public TimerRegulator(float updatesPerSecond)
    {
        HasRandomPeriod = true;
        if (0f < updatesPerSecond)
            UpdatePeriod = 1f / updatesPerSecond;
        else if (0f == updatesPerSecond)
            UpdatePeriod = 0f;
        else
            UpdatePeriod = -1f;

        // first update somewhere within the first period
        NextUpdateTime = Time.time + Random.Range(0f, Mathf.Max(0f, UpdatePeriod));
    }

    public bool IsReady()
    {
        if (0f == UpdatePeriod)
            return true;
        if (0f > UpdatePeriod)
            return false;

        float now = Time.time;
        if (now < NextUpdateTime)
            return false;

        float variation = HasRandomPeriod ? Random.Range(-0.1f, 0.1f) * UpdatePeriod : 0f;
        NextUpdateTime = now + UpdatePeriod + variation;
        return true;
    }
}
