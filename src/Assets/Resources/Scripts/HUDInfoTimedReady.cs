/*
 * Plays a ready countdown: it shows the container, hides every number image, shows each image for
 * one second in array order, then hides the container, so the panel lasts one second per image.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

//! 游戏-局内-状态区域
public class HUDInfoTimedReady : MonoEnhance
{
    #region Public or Protected members
    [SerializeField]
    protected GameObject                    goUITimed;
    [SerializeField]
    protected Image[]                       NumTimes;
    #endregion

    #region Mono LifeTi
    public void StartPanel()
    {
        StartCoroutine(doStartSeg());
    }

    protected IEnumerator doStartSeg()
    {
        goUITimed.SetActive(true);
        for (int ix = 0; ix < NumTimes.Length; ix++)
        {
            NumTimes[ix].gameObject.SetActive(false);
        }

        for (int ix = 0; ix < NumTimes.Length; ix++)
        {
            NumTimes[ix].gameObject.SetActive(true);
            yield return new WaitForSeconds(1f);
            NumTimes[ix].gameObject.SetActive(false);
        }

        goUITimed.SetActive(false);
    }
    #endregion
}
