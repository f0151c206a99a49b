/*
 * Holds the AIPlayer this heart panel belongs to; BindPlayer and UnbindPlayer only set or clear
 * that reference.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HUDHeartRegions : MonoBehaviour
{
    [SerializeField]
    protected Image[]           lifeImages;

    protected AIPlayer          currPlayer;

    //! 绑定玩家
    //! @version       2018-09-19 Create
    public void BindPlayer(AIPlayer newPlayer)
    {
        currPlayer                          = newPlayer;
    }

    //! 解绑玩家
    //! @version       2018-09-19 Create
    public void UnbindPlayer()
    {
        if (null != currPlayer)
        {
            currPlayer                      = null;
        }
    }
}
