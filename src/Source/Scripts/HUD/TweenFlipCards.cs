using UnityEngine;

//! Flips a research card about its Y axis: PlayPositive turns the face up, PlayReverse turns it back down and
//! then calls back. Front and Back are shown or hidden at the half turn.
public class TweenFlipCards : MonoBehaviour
{
    [SerializeField]
    protected float duration = 0.3f;
    [SerializeField]
    protected GameObject Front;
    [SerializeField]
    protected GameObject Back;

    protected bool isPlaying;
    protected bool isPositive;
    protected float elapsed;
    protected EventDelegate onFinished;

    //! Face down, stopped.
    public void ResetPlay()
    {
        isPlaying = false;
        // Any pending reverse callback is dropped without being called.
        onFinished = null;
        applyAngle(180f);
    }

    public void PlayPositive()
    {
        doPlay(true, null);
    }

    public void PlayReverse(EventDelegate finished)
    {
        doPlay(false, finished);
    }

    protected void doPlay(bool positive, EventDelegate finished)
    {
        isPositive = positive;
        onFinished = finished;
        elapsed = 0f;
        isPlaying = true;
        // an inactive card gets no frames: end the flip at once
        if (!gameObject.activeInHierarchy || 0f >= duration)
            doFinish();
    }

    void Update()
    {
        if (!isPlaying)
            return;

        elapsed += Time.deltaTime;
        float t = Mathf.Clamp01(elapsed / duration);
        // 180° is face down and 0° is face up. Forward play runs 180→0, and reverse runs 0→180.
        applyAngle(isPositive ? 180f * (1f - t) : 180f * t);
        if (1f <= t)
            doFinish();
    }

    protected void doFinish()
    {
        isPlaying = false;
        applyAngle(isPositive ? 0f : 180f);
        EventDelegate finished = onFinished;
        // The callback is cleared before it runs, so a callback that starts a new play keeps its
        // own onFinished.
        onFinished = null;
        if (null != finished)
            finished.Execute();
    }

    protected void applyAngle(float angle)
    {
        transform.localRotation = Quaternion.Euler(0f, angle, 0f);
        // Exactly 90° counts as face down, so mid-flip the swap happens just past the half turn.
        bool faceUp = angle < 90f;
        if (null != Front) Front.SetActive(faceUp);
        if (null != Back) Back.SetActive(!faceUp);
    }
}
