/*
 * Shows three research cards for a bound player and applies the one that is clicked. BindPlayer
 * subscribes to the player's level-up event. Each level gained adds to UpgradeCount, the number of
 * picks owed, and shows the panel. A click researches the chosen tree, reshuffles the choices and
 * flips all three cards back. When the third flip finishes, one pick is spent; after a short delay
 * the panel either reopens with fresh cards or hides once no picks remain.
 */
using UnityEngine;

using UnityEngine.UI;

public class HUDResearchRegions : MonoEnhance
{
    [System.Serializable]
    public class HUDUpgrade
    {
        public TweenFlipCards TFC;
        public GameObject GO;
        public Button Btn;
        public Text LV;
        public Image Reverse;
        public Image Icon;
        public Image Locked;
        public Image MaskGray;
    }

    protected TReasearch_Modifier currModifier;
    protected AIPlayer currPlayer;
    protected UpgradeComponent currUpgradeComp;
    
    public HUDUpgrade[] hudList;
    protected int UpgradeCount;
    protected int ReverseCount;

    public void Start()
    {
        // Each button passes its own slot GameObject so OnClicked can match it back to an index.
        // hudList needs at least three entries.
        hudList[0].Btn.onClick.AddListener(()=>{OnClicked(hudList[0].GO);});
        hudList[1].Btn.onClick.AddListener(()=>{OnClicked(hudList[1].GO);});
        hudList[2].Btn.onClick.AddListener(()=>{OnClicked(hudList[2].GO);});
    }

    public void BindPlayer(AIPlayer newPlayer)
    {
        UpgradeCount    = 0;
        currPlayer      = newPlayer;
        currUpgradeComp = currPlayer.UpgradeComp;
        currUpgradeComp.OnNotify_UpgradeLevel   += OnNotify_UpgradeLevel;

        currModifier    = currPlayer.RMModifier;
    }

    public void UnbindPlayer()
    {
        // Clears the subscription and references only when a player is bound, so a second call
        // does nothing.
        if (null != currPlayer)
        {
            if (null != currUpgradeComp)
            {
                currUpgradeComp.OnNotify_UpgradeLevel -= OnNotify_UpgradeLevel;
            }

            currModifier    = null;
            currPlayer      = null;

            UpgradeCount        = 0;
            currUpgradeComp     = null;
        }
    }

    protected void refreshView()
    {
        if (null == currModifier)
        {
            return;
        }

        for (int i = 0; i < 3; i++)
        {
            // An AllUpMap entry of -1 marks a locked slot: the button is disabled, the lock and
            // gray mask are shown, and the icon and level are hidden.
            int upTreeNum = currModifier.AllUpMap[i];
            if (-1 == upTreeNum)
            {
                hudList[i].Btn.interactable     = false;

                hudList[i].Locked.gameObject.SetActive(true);
                hudList[i].MaskGray.gameObject.SetActive(true);
                hudList[i].Icon.gameObject.SetActive(false);
                hudList[i].LV.gameObject.SetActive(false);
                hudList[i].GO.name              = string.Empty;
            }
            else
            {
                hudList[i].Btn.interactable     = true;

                hudList[i].Locked.gameObject.SetActive(false);
                hudList[i].MaskGray.gameObject.SetActive(false);
                hudList[i].Icon.gameObject.SetActive(true);
                hudList[i].Icon.color = Color.white;

                TReasearch_TPropertys treeProp  = currModifier.GetPropElems(upTreeNum);
                // Icons load from Resources under Icons/. An empty ICON clears the override, so
                // the Image's own sprite shows.
                if (0 < treeProp.ICON.Length)
                {
                    hudList[i].Icon.overrideSprite = Resources.Load<Sprite>("Icons/" + treeProp.ICON);
                }
                else
                {
                    hudList[i].Icon.overrideSprite = null;
                }

                int treeLV = currModifier.GetPropLV(upTreeNum);
                // The level text appears only for a level above 0.
                hudList[i].LV.gameObject.SetActive(0 < treeLV);
                if (0 < treeLV)
                {
                    hudList[i].LV.text = "LV " + treeLV;
                }
            }
        }
    }

    public void setShowOrNO(bool isShow)
    {
        if (isShow)
        {
            // Cards are refreshed before the flip animation restarts, so they play in with current
            // data.
            refreshView();

            for (int i = 0; i < 3; i++)
            {
                hudList[i].TFC.ResetPlay();
                hudList[i].TFC.PlayPositive();
            }
        }

        gameObject.SetActive(isShow);
    }

    public void OnNotify_UpgradeLevel(AController thisCtl, int oldValue, int newValue)
    {
        if (null == currPlayer || null == currModifier)
        {
            return;
        }

        // Adds the levels gained; going from level 2 to 4 owes two picks.
        UpgradeCount += (newValue - oldValue);
        setShowOrNO(true);
    }

    public void OnClicked(GameObject sender)
    {
        if (null == currModifier)
        {
            return;
        }

        int upIndex = -1;
        int upAllTreeNum = -1;
        for (int i = 0; i < 3; i++)
        {
            if (sender == hudList[i].GO)
            {
                upIndex = i;
                upAllTreeNum = currModifier.AllUpMap[i];
                break;
            }
        }

        // Returns for an unknown sender or a locked slot, before any sound or research happens.
        if (0 > upIndex || 0 > upAllTreeNum)
        {
            return;
        }

        TReasearch_TPropertys _ReareachTreeProperty = currModifier.GetPropElems(upAllTreeNum);

        MonoSingleton<AudioManager>.Instance.PlayBtnClick();

        // Removes the chosen tree from its slot, reshuffles the offered trees, then applies the
        // research to the player. The next refreshView shows the new AllUpMap.
        currModifier.TryRemove(upIndex, upAllTreeNum);
        currModifier.ApplyShuffle();
        currPlayer.DoResearch(upAllTreeNum,true);

        Singleton<GameAnalyticsReport>.Instance.doReport_ReasearchTree(_ReareachTreeProperty.Name);

        // The counter restarts so ReverseEventDelegate can tell when all three reverse flips have
        // ended.
        ReverseCount = 0;
        for(int i=0;i<3;i++)
        {
            hudList[i].TFC.PlayReverse(new EventDelegate(ReverseEventDelegate));
        }
    }

    private void ReverseEventDelegate()
    {
        ReverseCount++;
        // With UpgradeCount 2, the first pick leaves 1 and the panel reopens after doDelayAction
        // with 0.4. The second pick leaves 0 and the panel hides.
        if(ReverseCount == 3)
        {
            ReverseCount = 0;
            UpgradeCount = Mathf.Max(0, UpgradeCount - 1);

            StartCoroutine(doDelayAction(0.4f, () =>{
                setShowOrNO(0 < UpgradeCount);
            }));
        }
    }
}
