/*
 * Displays the countdown that arrives as GameTimeElapsed messages; nothing is received until
 * InitBoards registers the listener.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

//! 游戏-局内-限制时间信息区域
public class HUDInfoTimedLimit : MonoEnhance
{
    #region Public or Protected members
    [SerializeField]
    protected Text                          txtTimes;
    #endregion

    #region Public or Protected members
    public void InitBoards()
    {
        Messenger<float>.AddListener(MessageTypes.GameTimeElapsed, onGameTimeElapsed);
    }

    #endregion

    #region Private or Protected methods

    protected void onGameTimeElapsed(float currTime)
    {
        if (null != txtTimes)
        {
            // 倒计时显示
            txtTimes.gameObject.SetActive(0f <= currTime);
            // Negative values, such as the -1 sent when a win countdown is cancelled, only hide
            // the text.
            if (0f > currTime)
            {
                return;
            }

            txtTimes.color                          = Color.white;
            // Even values of 30 or below are colored and odd ones white, so the text flashes: 10
            // and 8 red, 9 white, 12 yellow.
            if (currTime <= 30 && 0 == currTime % 2)
            {
                if (currTime <= 10)
                {
                    txtTimes.color                  = Color.red;
                }
                else
                {
                    txtTimes.color                  = Color.yellow;
                }
            }
            txtTimes.text                           = TimeUtility.FormatTime(currTime);

            // Below 10, each update also pulses the text to 1.4 scale and back to 1; 10 itself
            // does not pulse.
            if (currTime < 10f)
            {
                txtTimes.transform.DOScale(1.4f, 0.3f).SetEase(Ease.InCubic).OnComplete(() =>
                {
                    txtTimes.transform.localScale   = Vector3.one;
                });
            }
        }
    }
    #endregion
}
