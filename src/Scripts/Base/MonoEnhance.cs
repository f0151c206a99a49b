using System.Collections;
using UnityEngine;

//! Base of the project's behaviours: a delayed callback, run through StartCoroutine.
//! Declares no Awake/Start: subclasses declare their own (some as `public virtual`).
public abstract class MonoEnhance : MonoBehaviour
{
    /// <summary>
    /// Run through StartCoroutine; a null callback just ends the wait with nothing done.
    /// </summary>
    protected IEnumerator doDelayAction(float dTime, System.Action callback)
    {
        yield return new WaitForSeconds(dTime);
        if (null != callback)
            callback();
    }
}
