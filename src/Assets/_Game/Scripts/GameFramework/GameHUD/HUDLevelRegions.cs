/*
 * Shows the player's level and experience bar, driven by the upgrade component's events.
 * BindPlayer subscribes and then calls both handlers once with the current values, so the HUD is
 * correct before the first event arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HUDLevelRegions : MonoBehaviour
{
    [SerializeField] protected Text lvlText = null;
    [SerializeField] protected Slider exprBar = null;

    protected AIPlayer currPlayer = null;
    protected UpgradeComponent currUpgradeComp = null;

    public void BindPlayer(AIPlayer newPlayer)
    {
        currPlayer = newPlayer;
        currUpgradeComp = currPlayer.UpgradeComp;
        currUpgradeComp.OnNotify_ExpersChanged += OnNotify_ExpersChanged;
        currUpgradeComp.OnNotify_LevelUpdate += OnNotify_LevelUpdate;

        // Seeds the bar with the experience needed for the current level, taken from DataManager.
        OnNotify_ExpersChanged(currPlayer, currUpgradeComp.CurrentExper, Singleton<DataManager>.Instance.GetLevelExper(currUpgradeComp.CurrentLevel));
        OnNotify_LevelUpdate(currPlayer, currUpgradeComp.CurrentLevel);
    }

    public void UnbindPlayer()
    {
        if (null != currPlayer)
        {
            currUpgradeComp.OnNotify_ExpersChanged -= OnNotify_ExpersChanged;
            currUpgradeComp.OnNotify_LevelUpdate -= OnNotify_LevelUpdate;
            currPlayer = null;
        }
    }

    protected void OnNotify_ExpersChanged(AController thisCtl, int Value, int MaxValue)
    {
        if (null != currPlayer && null != exprBar)
        {
            float barFillPercent = 0f;
            exprBar.maxValue = 1f;
            // Zero or negative experience leaves the bar empty; otherwise 30 of 120 tweens the
            // fill to 0.25 over 0.6 s.
            if(0 < Value)
            {
                barFillPercent = ((float)Value) / ((float)MaxValue);
            }
            exprBar.DOValue(barFillPercent, 0.6f);
        }
    }

    protected void OnNotify_LevelUpdate(AController thisCtl, int Value)
    {
        if (null != currPlayer && null != lvlText)
        {
            string szText = "Lv " + Value;
            // At the level cap the label reads "MAX" instead of "Lv N".
            if(Value == GlobalConst.MAX_LEVELS)
            {
                szText = "MAX";
            }

            lvlText.text = szText;
            Transform lTran = lvlText.transform;
            // Pops the label to 1.5× over 0.2 s, then snaps it back to normal size.
            lTran.DOScale(1.5f, 0.2f).SetEase(Ease.InOutCubic).OnComplete(() => { lTran.localScale = Vector3.one; });
        }
    }
}
