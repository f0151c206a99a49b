/*
 * Floating health bar over an actor. BindTarget subscribes to the actor's health-changed event and
 * sizes the slider. Each change through UpdateHealth sets the slider value, recolors the fill
 * green, yellow or red by health ratio, and starts a short blink. The bar hides 1.5 seconds after
 * it was last shown unless isAllShow is set, which happens on changes at 60 percent health or
 * less. FixedUpdate does the timed hiding, keeps maxValue in step with the actor, and ends the
 * blink when its time is up.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

//! HUDHealthBar角色头部血条界面
public class HUDHealthBar : MonoBehaviour
{
    #region Public or Protected members
    [SerializeField]
    protected Text                      TeamName;
    [SerializeField]
    protected Sprite[]                  BorderBGS;
    [SerializeField]
    protected Image                     ForwardBG;
    [SerializeField]
    protected Image                     BackwardBG;
    [SerializeField]
    protected GameObject                FillAreaBG;

    protected Slider                    HealthSider;
    protected Image                     HealthFilled;

    protected AActor                    bindTarget;
    protected Transform                 bindTrans;
    protected Vector3                   prevTransPos = Vector3.one * -1000f;
    #endregion

    #region Private members
    private TweenAlpha                  HealthTweenAlpha;
    private bool                        isAllShow;
    private bool                        isHealthShow;
    private bool                        isHealthBlink;
    /// <summary>
    /// Time.time at which the bar hides itself; ShowHealth sets it 1.5 seconds ahead.
    /// </summary>
    private float                       showElapsedTime;
    private float                       blinkElapsedTime;
    #endregion



    #region MonoBehaviour Lifetime
    //! initialize references at awake
    void Awake()
    {
        // Needs a Slider on this object and a TweenAlpha in its children whose Image is the fill;
        // the blink tween starts disabled.
        HealthSider                     = GetComponent<Slider>();
        HealthTweenAlpha                = HealthSider.GetComponentInChildren<TweenAlpha>();
        HealthFilled                    = HealthTweenAlpha.gameObject.GetComponent<Image>();
        HealthTweenAlpha.enabled        = false;
    }

    public void FixedUpdate()
    {
        if (null == bindTarget)
        {
            return;
        }

        if (isHealthShow)
        {
            // Auto-hide; deactivating the object also stops FixedUpdate until ShowHealth activates
            // it again.
            if (false == isAllShow && Time.time >= showElapsedTime)
            {
                isHealthShow                   = false;
                showElapsedTime                = 0f;
                gameObject.SetActive(false);
            }

            // This runs only while the bar is showing, so a max-health change on a hidden bar is
            // picked up once it is shown again.
            if (null != HealthSider && HealthSider.maxValue != bindTarget.MaxHealth)
            {
                HealthSider.maxValue          = bindTarget.MaxHealth;
                doUpdateHealthColor();
            }
        }

        if (isHealthBlink && Time.time >= blinkElapsedTime)
        {
            isHealthBlink                  = false;
            blinkElapsedTime               = 0f;
            HealthTweenAlpha.enabled       = false;
        }
    }
    #endregion

    #region Public methods
    //! 绑定角色对象
    public void BindTarget(AActor inTarget)
    {
        AActor                          currTarget = bindTarget;
        if (null != currTarget)
        {
            // The previous actor is unsubscribed so that rebinding leaves only one actor driving
            // this bar.
            currTarget.OnNotify_HealthChanged -= UpdateHealth;
        }

        bindTarget                      = inTarget;
        bindTrans                       = null != inTarget ? inTarget.transform : null;
        if (null != bindTarget)
        {
            bindTarget.OnNotify_HealthChanged += UpdateHealth;

            doBindBorderBGS(bindTarget.MaxHealth);
            if (null != HealthSider)
            {
                HealthSider.maxValue            = bindTarget.MaxHealth;
            }
            // Passing 0 as the old value makes any positive health count as a change, so the bar
            // fills, shows and blinks right after binding, and because 0 is lower the fill
            // animates.
            UpdateHealth(0, bindTarget.Health);
        }
    }

    //! 绑定背景图片
    //! @version       2018-09-15 Create
    //! @param         maxHealth:      当前最大生命值
    protected void doBindBorderBGS(int maxHealth)
    {
        // One border sprite per started 100 of max health, 20 percent wider per step above 4: max
        // 300 gives index 3 and scale 1; max 650 gives index 7 and scale 1.6. BorderBGS needs an
        // entry for every index reached.
        int                             sprIndex = Mathf.CeilToInt(maxHealth / 100f);
        float                           fBGScale = 1f + Mathf.Max(0, (sprIndex - 4)) * 0.2f;
        ForwardBG.overrideSprite        = BorderBGS[sprIndex];

        ForwardBG.transform.SetScaleX(fBGScale);
        BackwardBG.transform.SetScaleX(fBGScale);
        FillAreaBG.transform.SetScaleX(fBGScale);
    }

    //! 持续显示血条
    //! @version       2018-09-14 Create
    public void SetAlwaysShow(bool isShow = true)
    {
        isAllShow = isShow;
        // Reads bindTarget, so a target must be bound first.
        SetHealth(bindTarget.Health);
    }

    //! 设置血量
    public void SetHealth(float val)
    {
        if (null == HealthSider)
        {
            HealthSider                     = GetComponentInChildren<Slider>();
        }

        HealthSider.value                   = val;
        ShowHealth();
    }

    //! 设置角色名称
    public void SetName(string name, Color cr)
    {
        if (null != TeamName)
        {
            TeamName.text                   = name;
            TeamName.color                  = cr;
        }
    }

    //! 血量变化
    //! @version       2018-09-15 Create
    //! @param         val:                新的血量
    //! @param         hasAnim:            是否动画过渡
    protected void doSetHealth(float val, bool hasAnim)
    {
        if (null == HealthSider)
        {
            HealthSider                     = GetComponentInChildren<Slider>();
        }

        if (hasAnim)
        {
            HealthSider.DOValue(val, 1f);
        }
        else
        {
            HealthSider.value               = val;
        }

        ShowHealth();
    }

    //! 角色真正血量变化(扣血方式)
    //! @version       2018-09-15 Create
    //! @param         oldHealth:          之前的血量
    //! @param         currHealth:         当前的血量
    public void UpdateHealth(int oldHealth, int currHealth)
    {
        // Unchanged health and health of 0 or less are ignored, so the bar is not updated when
        // health drops to 0.
        if (oldHealth != currHealth && 0 < currHealth)
        {
            float                       ratio = currHealth / HealthSider.maxValue;
            ratio                       = Mathf.Clamp01(ratio);

            // At or below 60 percent the bar stays up, and above it auto-hiding returns: 50 of 100
            // keeps it shown, 70 of 100 lets it hide after 1.5 seconds.
            isAllShow                   = ratio <= GlobalConst.HEALTH_MIDDLE_RATE;
            // Healing animates over 1 second; damage sets the value at once.
            doSetHealth(currHealth, oldHealth < currHealth);
            doBlinkHealth();
        }
    }

    //! 变更角色血量颜色
    //! @version       2018-09-15 Create
    protected void doUpdateHealthColor()
    {
        //! 通过比较当前血量来变更显示颜色
        float                           ratio = HealthSider.value / HealthSider.maxValue;
        ratio = Mathf.Clamp01(ratio);
        // A ratio of exactly 0.3 is yellow and exactly 0.6 green; red also restarts the blink.
        if (ratio < GlobalConst.HEALTH_LOW_RATE)
        {
            HealthFilled.color = Color.red;
            doBlinkHealth();
        }
        else if (ratio < GlobalConst.HEALTH_MIDDLE_RATE)
        {
            HealthFilled.color = Color.yellow;
        }
        else
        {
            HealthFilled.color = Color.green;
        }
    }


    //! 显示角色血量
    //! @version       2018-09-15 Create
    //! @param         isShow:     是否显示角色血量
    public void ShowHealth(bool isShow = true)
    {
        isHealthShow                    = isShow;
        gameObject.SetActive(isShow);
        // Each call pushes the hide time to 1.5 seconds from now.
        showElapsedTime                 = isShow ? Time.time + 1.5f : 0f;
        if (isShow)
        {
            doUpdateHealthColor();          // 显示亡灵血条
        }
    }

    //! 血量闪烁
    //! @version       2018-09-15 Create
    //! @param         isShow:     是否显示闪烁
    public void doBlinkHealth(bool isShow = true)
    {
        // The tween is enabled only on a fresh blink; during a running blink a new call only moves
        // its end to HBLINK_COLOR_TIME from now.
        if (false == isHealthBlink)
        {
            HealthTweenAlpha.enabled   = true;
        }
        isHealthBlink                   = isShow;
        blinkElapsedTime                = isShow ? Time.time + GlobalConst.HBLINK_COLOR_TIME : 0f;
    }
    #endregion
}
