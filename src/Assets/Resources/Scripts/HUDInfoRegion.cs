/*
 * Shows queued text messages one after another in a single panel. AddInfo appends to InfoList and,
 * if the panel is hidden, opens it with alpha and scale tweens. A chain of delayed doNextText
 * calls then shows and removes the head of the list every 1.5 seconds. When the list is empty the
 * panel closes 1.5 seconds after the last message, unless new ones have arrived.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

//! 信息区域
public class HUDInfoRegion : MonoEnhance
{
    #region Public or Protected members
    [SerializeField]
    protected Text                          infoText;
    [SerializeField]
    protected Image                         infoBG;

    protected TweenAlpha                    taInfo;
    protected TweenScale                    tsInfo;
    protected List<string>                  InfoList;
    #endregion

    #region Public or Protected members
    public bool IsShow
    {
        get;
        protected set;
    }
    #endregion

    #region MonoBehaviour Lifetime
    public void Awake()
    {
        IsShow                              = false;
        taInfo                              = infoBG.GetComponent<TweenAlpha>();
        tsInfo                              = GetComponent<TweenScale>();
        InfoList                            = new List<string>();
    }
    #endregion

    #region Public methods
    public void AddInfo(string info)
    {
        InfoList.Add(info);

        // While the panel is open this only appends; the running chain picks the message up.
        doOpenText();
    }

    public void setShowOrNO(bool isShow)
    {
        gameObject.SetActive(isShow);
        IsShow                              = isShow;
    }
    #endregion

    #region Private methods
    //! 打开信息
    //! @version       2018-12-25 Create
    protected void doOpenText()
    {
        if (false == IsShow)
        {
            setShowOrNO(true);

            // The head is shown without being removed; doNextText shows it again 0.6 seconds later
            // and removes it. One message: shown at 0, removed at 0.6, list empty at 2.1, panel
            // hidden at 3.6.
            doShowText();
            taInfo.ResetToBeginning();
            taInfo.PlayForward();
            tsInfo.ResetToBeginning();
            tsInfo.PlayForward();
            StartCoroutine(doDelayAction(0.6f, () => { doNextText(); }));
        }
    }

    //! 关闭信息
    //! @version       2018-12-25 Create
    protected void doCloseText()
    {
        if (IsShow)
        {
            // Messages added during the final 1.5-second wait keep the chain going instead of
            // closing the panel.
            if (0 < InfoList.Count)
            {
                // 继续播放剩余的文件
                doNextText();
            }
            else
            {
                // 关闭显示
                setShowOrNO(false);
            }
        }
    }

    //! 显示信息
    //! @version       2018-12-25 Create
    protected void doShowText()
    {
        if (0 < InfoList.Count)
        {
            infoText.text                       = InfoList[0];
        }
    }

    //! 打开下一片信息
    //! @version       2018-12-25 Create
    protected void doNextText()
    {
        if (0 < InfoList.Count)
        {
            infoText.text                       = InfoList[0];
            InfoList.RemoveAt(0);

            // 延迟显示
            StartCoroutine(doDelayAction(1.5f, () => { doNextText(); }));
        }
        else
        {
            // 关闭显示
            StartCoroutine(doDelayAction(1.5f, () => { doCloseText(); }));
        }
    }

    #endregion
}
