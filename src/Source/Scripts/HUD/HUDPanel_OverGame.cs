/*
 * Runs the end-of-match screen. StartPanel hides every result widget, stores the match values in
 * fields for the button handlers, and starts one coroutine that reveals results in timed steps.
 * That sequence counts the score up, shows a new-record badge, survival time and stars or crowns,
 * then counts up and banks the gem reward. It may then show an interstitial ad, offers a retry
 * button chosen by play count and gems, and shows the home button last. The button handlers credit
 * or charge gems through PlayerPrefsManager, report to analytics, and hand control to GameManager
 * or to the Messenger GameEnd message.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.UI;

public class HUDPanel_OverGame : MonoBehaviour
{
    [SerializeField]
    protected Text txtTitle;
    [SerializeField]
    protected Button BtnRetry;
    [SerializeField]
    protected Button BtnADSRetry;
    [SerializeField]
    protected Button BtnGEMRetry;
    [SerializeField]
    protected Text txtGEMRetry;
    [SerializeField]
    protected Button BtnHome;
    [SerializeField]
    protected Text txtCurrScore;
    [SerializeField]
    protected Text txtSurvivalTime;
    [SerializeField]
    protected Image ImgGems;
    [SerializeField]
    protected Text txtGiveGems;
    [SerializeField]
    protected Button BtnADSGems;
    [SerializeField]
    protected Image imgNewRecord;

    [SerializeField]
    protected GameObject PanelStars;
    [SerializeField]
    protected GameObject PanelCrowns;
    [SerializeField]
    protected Image[] imgStars;

    /// <summary>
    /// Copies of the StartPanel arguments, kept for the click handlers after the coroutine has
    /// finished.
    /// </summary>
    protected int CurrModeType;
    protected bool CurrFailed;
    protected int CurrStars;
    protected int CurrGems;
    protected int CurrBegunPlayCount;

    /// <summary>
    /// Home and retry must be assigned. The gem retry, ad retry and double-gems buttons are
    /// optional and are wired only when present.
    /// </summary>
    public void Awake()
    {
        BtnHome.onClick.AddListener(OnBtnHome);
        BtnRetry.onClick.AddListener(OnBtnRetry);        

        if (null != BtnGEMRetry)
        {
            BtnGEMRetry.onClick.AddListener(OnBtnGEMRetry);
        }

        if (null != BtnADSRetry)
        {
            BtnADSRetry.onClick.AddListener(OnBtnADSRetry);
        }

        if (null != BtnADSGems)
        {
            BtnADSGems.onClick.AddListener(OnBtnADSDoubleGems);
        }
    }

    public void StartPanel(int modeType, int begunPlayCount, bool isNewRecord, bool isFailed,
        int currScore, int currStars,int currGems, int killNums, bool hasRetry, System.TimeSpan survivalTime)
    {
        gameObject.SetActive(true);

        if (null != txtTitle)
        {
            string strTitle = isFailed ? XLocalization.Get("GameOver") : XLocalization.Get("GameVictory");
            txtTitle.text = strTitle;
        }

        imgNewRecord.gameObject.SetActive(false);

        foreach (Image img in imgStars)
        {
            img.gameObject.SetActive(false);
        }

        // More than three stars switches from the star panel to the crown panel, and doStartOver
        // then reveals the matching images.
        PanelStars.SetActive(3 >= currStars);
        PanelCrowns.SetActive(3 < currStars);

        ImgGems.gameObject.SetActive(false);
        txtGiveGems.gameObject.SetActive(false);
        txtSurvivalTime.gameObject.SetActive(false);

        BtnHome.gameObject.SetActive(false);
        BtnRetry.gameObject.SetActive(false);
        if (null != BtnGEMRetry)
        {
            BtnGEMRetry.gameObject.SetActive(false);
        }

        if (null != BtnADSRetry)
        {
            BtnADSRetry.gameObject.SetActive(false);
        }
        if (null != BtnADSGems)
        {
            BtnADSGems.gameObject.SetActive(false);
        }

        CurrModeType        = modeType;
        CurrFailed          = isFailed;
        CurrStars           = currStars;
        CurrGems            = currGems;
        CurrBegunPlayCount  = begunPlayCount;

        // Passes CurrGems, which equals currGems here; doADSGems later reads and clears that
        // field.
        StartCoroutine(doStartOver(isNewRecord, currScore, currStars,CurrGems, hasRetry, survivalTime));
    }

    protected IEnumerator doStartOver(bool isNewRecord, int currScore,int currStars,int currGems, bool hasRetry, System.TimeSpan survivalTime)
    {
        {
            int lastValue = 0;
            int incScore = 1;
            int incVal = 1;
            while (lastValue < currScore)
            {
                txtCurrScore.text = "" + lastValue;
                lastValue += incScore;
                incScore += incVal;

                incVal *= 2;
                yield return new WaitForSeconds(0.03f);
            }
            // The loop can overshoot the target, so the exact score is written after it.
            txtCurrScore.text = "" + currScore;
        }

        if (isNewRecord)
        {
            yield return new WaitForSeconds(0.4f);
            imgNewRecord.gameObject.SetActive(true);

            Singleton<GameAnalyticsReport>.Instance.doReport_NewRecord();
        }

        yield return new WaitForSeconds(0.1f);

        // Mode 0 shows neither the survival time nor the gem reward.
        if (CurrModeType != 0)
        {
            txtSurvivalTime.gameObject.SetActive(true);
            setSurvivalTime(survivalTime);
        }

        {
            // Crowns occupy imgStars from index 3, so 5 crowns reveal imgStars[3] and [4], one
            // every 0.3 s, while 2 stars reveal [0] and [1].
            int beginStar = 3 < currStars ? 3 : 0;

            for (int i = beginStar; i < currStars; i++)
            {
                yield return new WaitForSeconds(0.3f);
                imgStars[i].gameObject.SetActive(true);
            }
        }

        yield return new WaitForSeconds(0.1f);

        {
            int incVal = 0;
            int incScore = 1;
            int lastValue = 0;

            if (CurrModeType != 0)
            {
                // Gem count-up where the step grows each tick by the value CalcNumberCount returns
                // for currGems, ending on the exact amount after the loop.
                incVal = MathUtility.CalcNumberCount(currGems);
                ImgGems.gameObject.SetActive(true);
                txtGiveGems.gameObject.SetActive(true);
                while (lastValue < currGems)
                {
                    txtGiveGems.text = "x " + lastValue;
                    lastValue += incScore;
                    incScore += incVal;
                    yield return new WaitForSeconds(0.03f);
                }

                txtGiveGems.text = "x " + currGems;
                // The reward is credited to the saved balance here, before any double-gems ad; a
                // completed ad later adds the same amount once more.
                if (0 < currGems)
                {
                    int currGEMS = Singleton<PlayerPrefsManager>.Instance.PlayerMoney;
                    currGEMS += currGems;

                    Singleton<PlayerPrefsManager>.Instance.SetMoneys(currGEMS);

                    // Double-gems is offered only for rewards from 10 to 300, when a retry is
                    // allowed and ADSManager says a reward ad can be shown for the DOUBLE slot.
                    if (300 >= currGems && currGems >= 10
                        && hasRetry && Singleton<ADSManager>.Instance.CanShowADS_Reward(EADS_POS.DOUBLE))
                    {
                        BtnADSGems.gameObject.SetActive(true);
                        BtnADSGems.interactable = true;

                        TweenScale scaleObj = TweenScale.Begin(BtnADSGems.gameObject, 0.5f, Vector3.one * 1.1f);
                        scaleObj.style = UITweener.Style.PingPong;
                    }
                }
            }
        }
        // Modes 0 and 1 let ADSManager choose from the play count and survival time. Any other
        // mode always shows the interstitial.
        int adsType = (CurrModeType <= 1) ? 0 : 1;
        if (CurrModeType <= 1)
        {
            adsType = Singleton<ADSManager>.Instance.GetRetryADSType(CurrBegunPlayCount, survivalTime);
        }
        if(adsType == 1)
        {
            Singleton<ADSManager>.Instance.ShowADS_Interstitial(EADS_POS.OVERS,null);
        }

        // Up to three begun plays retry for free. Later retries cost (plays - 3) * 5 gems, so 5
        // plays cost 10. If the balance is short, no retry button appears.
        if (CurrFailed && hasRetry)
        {
            Button rertyBtn   = BtnRetry;
            if (3 < CurrBegunPlayCount)
            {
                int currGEMS     = Singleton<PlayerPrefsManager>.Instance.PlayerMoney;
                int needPayGEMS = (CurrBegunPlayCount - 3) * 5;
                if (needPayGEMS > currGEMS)
                {
                    hasRetry = false;
                }
                else
                {
                    rertyBtn = BtnGEMRetry;
                    txtGEMRetry.text = "- " + needPayGEMS;
                }
            }

            yield return new WaitForSeconds(0.5f);

            if (hasRetry)
            {
                rertyBtn.gameObject.SetActive(true);
                rertyBtn.interactable = true;

                TweenScale scaleObj = TweenScale.Begin(rertyBtn.gameObject, 0.5f, Vector3.one * 1.1f);
                scaleObj.style = UITweener.Style.PingPong;
            }
        }
        else
        {
            yield return new WaitForSeconds(0.5f);            
        }

        // Home is offered last, after the retry decision and its 0.5 s wait.
        BtnHome.gameObject.SetActive(true); 
    }

    public void OnBtnHome()
    {
        MonoSingleton<AudioManager>.Instance.PlayBtnClick();

        Singleton<GameAnalyticsReport>.Instance.doReport_MapHome();

        Messenger.Broadcast(MessageTypes.GameEnd);
    }

    public void OnBtnRetry()
    {
        MonoSingleton<AudioManager>.Instance.PlayBtnClick();

        Singleton<GameAnalyticsReport>.Instance.doReport_MapReplay(0,0);

        // Disabling the button keeps a repeated tap from calling RetrysGame a second time.
        BtnRetry.interactable = false;
        MonoSingleton<GameManager>.Instance.RetrysGame();
    }

    public void OnBtnGEMRetry()
    {
        MonoSingleton<AudioManager>.Instance.PlayBtnClick();

        Singleton<GameAnalyticsReport>.Instance.doReport_MapReplay(2, 0);

        int currGEMS = Singleton<PlayerPrefsManager>.Instance.PlayerMoney;
        // Recomputes the same price that doStartOver showed from the stored play count, and
        // deducts it from the saved balance.
        int needPayGEMS = (CurrBegunPlayCount - 3) * 5;
        currGEMS -= needPayGEMS;

        Singleton<PlayerPrefsManager>.Instance.SetMoneys(currGEMS);

        BtnGEMRetry.interactable = false;
        MonoSingleton<GameManager>.Instance.RetrysGame();
    }

    public void OnBtnADSRetry()
    {
        MonoSingleton<AudioManager>.Instance.PlayBtnClick();
        Singleton<GameAnalyticsReport>.Instance.doReport_MapReplay(1, 0);

        BtnADSRetry.interactable = false;
        // The button stays disabled until the ad callback runs; doADSRetry re-enables it whatever
        // the outcome.
        Singleton<ADSManager>.Instance.ShowADS_Reward(EADS_POS.REWLVL,(bool isOK)=>{
            doADSRetry(isOK);
        });
    }

    /// <summary>
    /// Retries only after a completed reward ad (isOK true), then calls ChangeLevels(5, true) on
    /// GameManager's GPlayer.
    /// </summary>
    protected void doADSRetry(bool isOK)
    {
        BtnADSRetry.interactable = true;

        if (isOK)
        {
            Singleton<GameAnalyticsReport>.Instance.doReport_MapReplay(1, 1);

            MonoSingleton<GameManager>.Instance.RetrysGame();
            MonoSingleton<GameManager>.Instance.GPlayer.ChangeLevels(5,true);
        }
    }

    public void OnBtnADSDoubleGems()
    {
        MonoSingleton<AudioManager>.Instance.PlayBtnClick();

        Singleton<GameAnalyticsReport>.Instance.doReport_ADSDoubleGems(CurrGems, false);

        BtnADSGems.interactable = false;
        Singleton<ADSManager>.Instance.ShowADS_Reward(EADS_POS.DOUBLE, (bool isOK) => {
            doADSGems(isOK);
        });
    }

    protected void doADSGems(bool isOK)
    {
        // Hides the offer whether or not the ad finished.
        BtnADSGems.interactable = false;
        BtnADSGems.gameObject.SetActive(false);

        if (isOK)
        {
            // Adds CurrGems a second time, so a 50-gem reward ends as 100 in the balance and on
            // screen. The report is sent before CurrGems is zeroed so that it carries the amount.
            int currGEMS = Singleton<PlayerPrefsManager>.Instance.PlayerMoney;
            currGEMS += CurrGems;
            txtGiveGems.text = "x " + (CurrGems*2);
            Singleton<PlayerPrefsManager>.Instance.SetMoneys(currGEMS);

            Singleton<GameAnalyticsReport>.Instance.doReport_ADSDoubleGems(CurrGems, isOK);
            CurrGems = 0;
        }
    }

    protected void setSurvivalTime(System.TimeSpan survivalTime)
    {
        txtSurvivalTime.text = TimeUtility.FormatTime(survivalTime);
    }
}
