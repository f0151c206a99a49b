/*
 * Shows the bound player's gem count: BindPlayer subscribes to the player's money component and
 * writes the current value at once, and each later change updates the text and plays a scale
 * pulse.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

//! 游戏-状态-现金
public class HUDInfoGem : MonoBehaviour
{
    [SerializeField]
    protected Text              infoKilled;
    [SerializeField]
    protected Text              infoGems;

    protected AIPlayer          currPlayer;
    protected MoneyComponent    currMoneyComp;


    //! 绑定玩家
    //! @version       2018-09-19 Create
    //! @param         newPlayer:      玩家角色
    public void BindPlayer(AIPlayer newPlayer)
    {
        currPlayer                          = newPlayer;
        currMoneyComp                       = currPlayer.MoneyComp;
        currMoneyComp.OnNotify_ValueChanged += OnNotify_GemsChanged;
        OnNotify_GemsChanged(currPlayer, currMoneyComp.CurrentValue);
    }

    //! 解绑玩家
    //! @version       2018-09-19 Create
    public void UnbindPlayer()
    {
        if (null != currPlayer)
        {
            // Done while currMoneyComp is still set, so the handler is removed before the
            // references are cleared.
            currMoneyComp.OnNotify_ValueChanged -= OnNotify_GemsChanged;

            currMoneyComp                   = null;
            currPlayer                      = null;
        }
    }


    protected void OnNotify_GemsChanged(AController thisCtl, int Value)
    {
        if (null != currPlayer)
        {
            infoGems.text                   = "x " + Value.ToString();
            // Scales to 0.85 over 0.2 seconds and then snaps to 0.7, so the scale after any change
            // settles at 0.7.
            transform.DOScale(0.85f, 0.2f).SetEase(Ease.InCubic).OnComplete(() => { transform.localScale = Vector3.one * 0.7f; });
        }
    }
}
