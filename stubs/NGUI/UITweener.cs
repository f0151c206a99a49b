// Stand-in for NGUI (global namespace): UITweener, the base of the tween components. A tweener plays while it is
// enabled and active, ticking in Update; style Once stops (enabled = false) at the end and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
    public enum Style {
        Once,
        Loop,
        PingPong,
    }

    public Style style = Style.Once;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private bool mStarted;
    private float mFactor;
    private float mAmountPerDelta = 1000f;
    private float mDuration;

    private float amountPerDelta {
        get {
            if (mDuration != duration) {
                mDuration = duration;
                mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
            }
            return mAmountPerDelta;
        }
    }

    // Non-stock member of this project's NGUI copy: the tween is running.
    public bool HasPlaying { get { return enabled && gameObject.activeInHierarchy; } }

    protected virtual void Start() { Tick(0f); }

    protected virtual void Update() { Tick(Time.deltaTime); }

    private void Tick(float delta) {
        if (!mStarted) {
            delta = 0f;
            mStarted = true;
        }
        mFactor += (duration == 0f) ? 1f : amountPerDelta * delta;

        if (style == Style.Loop) {
            if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
        }
        else if (style == Style.PingPong) {
            if (mFactor > 1f) {
                mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
                mAmountPerDelta = -mAmountPerDelta;
            }
            else if (mFactor < 0f) {
                mFactor = -mFactor;
                mFactor -= Mathf.Floor(mFactor);
                mAmountPerDelta = -mAmountPerDelta;
            }
        }

        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f)) {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            EventDelegate.Execute(onFinished);
        }
        else {
            Sample(mFactor, false);
        }
    }

    public void Sample(float factor, bool isFinished) {
        OnUpdate(Mathf.Clamp01(factor), isFinished);
    }

    public void PlayForward() { Play(true); }

    public void PlayReverse() { Play(false); }

    public void Play(bool forward) {
        mAmountPerDelta = Mathf.Abs(amountPerDelta);
        if (!forward) mAmountPerDelta = -mAmountPerDelta;
        if (!enabled) {
            enabled = true;
            mStarted = false;
        }
        Tick(0f);
    }

    public void ResetToBeginning() {
        mStarted = false;
        mFactor = (amountPerDelta < 0f) ? 1f : 0f;
        Sample(mFactor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    // Adds (or reuses) a T on go and starts it from its current value over the given duration.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
        comp.style = Style.Once;
        comp.onFinished.Clear();
        comp.enabled = true;
        return comp;
    }
}
