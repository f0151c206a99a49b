/*
 * Plays one-shot clips assigned in the inspector: button and victory sounds at the main camera,
 * and the capture sound at a given world position, skipping any clip left unassigned.
 */
using UnityEngine;

public class AudioManager : MonoSingleton<AudioManager> {
    [SerializeField]
    protected AudioClip BtnClick;
    [SerializeField]
    protected AudioClip VictorySound;
    [SerializeField]
    protected AudioClip PointCaptured;
    [SerializeField]
    protected AudioClip OfficerRevived;

    public void PlayBtnClick() {
        if (null != BtnClick) {
            AudioSource.PlayClipAtPoint(BtnClick, Camera.main.transform.position);
        }
    }

    public void PlayVictorySound() {
        if (null != VictorySound) {
            AudioSource.PlayClipAtPoint(VictorySound, Camera.main.transform.position);
        }
    }

    public void Play_PointCaptured(Vector3 Pos) {
        if (null != PointCaptured) {
            AudioSource.PlayClipAtPoint(PointCaptured, Pos);
        }
    }
}
