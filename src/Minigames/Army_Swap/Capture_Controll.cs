/*
 * Turns force enter and exit events from a Capture_Trigger into a timed capture or loss, drawn on
 * two HUD sliders. CurrState and CurrForce hold the settled owner, and DesiredState and
 * DesiredForce hold the pending outcome. An event sets the desired side and starts a countdown of
 * getInfluenceTime seconds in CurrElapseTime, which FixedUpdate advances. At zero the desired
 * force is committed and affectedTarget is told Captured or Losted. A cancel counts the time back
 * up and reverts the desired side to the current one. affectedTarget is optional and can veto
 * through CanCapture and CanLost.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class Capture_Controll : MonoEnhance
{
    public enum EState : int
    {
        LOSTED      = 0,
        CAPTURED    = 1
    }

    public class TTeamForce
    {
        /// <summary>
        /// TeamID -1 with gray marks no owner, which is also what a loss commits.
        /// </summary>
        public int      TeamID      = -1;
        public Color    TeamColor   = Color.gray;

        public TTeamForce() { }

        public void     Reset()
        {
            TeamID      = -1;
            TeamColor   = Color.gray;
        }

        public void     CopyFrom( TTeamForce rhs )
        {
            TeamID      = rhs.TeamID;
            TeamColor   = rhs.TeamColor;
        }
    }

    [Serializable]
    public class    TInfluence
    {
        public Slider       hudSlider;
        public Image        hudImage;
    }

    [SerializeField]
    protected Capture_Trigger       captureTrigger;
    [SerializeField]
    protected Capture_Point         affectedTarget;
    [SerializeField]
    protected TInfluence            Influence0;
    [SerializeField]
    protected TInfluence            Influence1;
    /// <summary>
    /// Default countdown in seconds. getInfluenceTime uses 0.5 instead when the target reports
    /// IsFasterCapture.
    /// </summary>
    [SerializeField]
    protected float                 INFLUENCE_TIME  = 2.0f;

    protected EState                CurrState       = EState.LOSTED;
    protected TTeamForce            DesiredForce    = new TTeamForce();
    protected TTeamForce            CurrForce       = new TTeamForce();
    protected EState                DesiredState    = EState.LOSTED;
    /// <summary>
    /// Nothing advances in FixedUpdate until a doSet call sets this flag. Commit or cancel
    /// completion clears it.
    /// </summary>
    protected bool                  NeedUpdateGraph = false;
    protected bool                  NeedCancel      = false;
    /// <summary>
    /// True means the Influence1 slider fills toward its max (capture), false means it drains
    /// toward 0 (loss).
    /// </summary>
    protected bool                  CurrClockwise   = true;
    /// <summary>
    /// Seconds left in the current countdown. It counts down while progressing and back up while
    /// cancelling.
    /// </summary>
    protected float                 CurrElapseTime  = 0.0f;

    private void        Awake()
    {
        Rebind();
    }

    public void         Rebind()
    {
        if ( null == captureTrigger )
        {
            // The trigger is looked up only when none was assigned, first on this object and then
            // in its children.
            captureTrigger  = GetComponent< Capture_Trigger >();
            if ( null == captureTrigger )
            {
                captureTrigger  = GetComponentInChildren< Capture_Trigger >();
            }
        }

        if ( null != captureTrigger )
        {
            captureTrigger.OnNotify_ForceEnter  += OnNotify_ForceEnter;
            captureTrigger.OnNotify_ForceExit   += OnNotify_ForceExit;
        }
    }

    public void         FixedUpdate()
    {
        doUpdate_Graph( Time.fixedDeltaTime );
    }

    protected void      OnNotify_ForceEnter( int TeamID, Color TeamColor, Capture_Trigger aTrigger )
    {
        if ( EState.CAPTURED == CurrState )
        {
            // if they aren't the same team that's won.
            if ( CurrForce.TeamID != TeamID )
            {
                // A different team entering a captured point is retargeted straight to capture,
                // with the Influence1 slider reset to 0. On completion CurrForce becomes the new
                // team without passing through a lost state.
                if ( null == affectedTarget || affectedTarget.CanCapture() )
                {
                    DesiredState  = EState.CAPTURED;
                    doSetCapturedForce( TeamID, TeamColor, true );
                }
            }
            else
            {
                // if they were going to lose, cancel it.
                if ( EState.CAPTURED != DesiredState )
                {
                    // The owning team returning while a loss is pending cancels that loss.
                    doSetCancelForce();
                }
                // just refresh timer, don't apply UI visual effected.
                else if ( null != affectedTarget )
                {
                    affectedTarget.Enter( TeamID );
                }
            }
        }
        else if ( EState.LOSTED == CurrState )
        {
            // From the lost state, a team starts capturing and the slider keeps whatever value it
            // had.
            if ( null == affectedTarget || affectedTarget.CanCapture() )
            {
                DesiredState  = EState.CAPTURED;
                doSetCapturedForce( TeamID, TeamColor );
            }
        }
    }

    protected void      OnNotify_ForceExit( Capture_Trigger aTrigger )
    {
        if ( EState.CAPTURED == CurrState )
        {
            // The last force leaving a captured point starts a loss toward team -1 in gray, unless
            // the target forbids it.
            if ( null == affectedTarget || affectedTarget.CanLost() )
            {
                DesiredState  = EState.LOSTED;
                doSetLostForce( -1, Color.gray );
            }
            else if ( null != affectedTarget )
            {
                affectedTarget.Exit();
            }
        }
        else if ( DesiredState == EState.CAPTURED )
        {
            // Leaving during a pending capture of an unowned point cancels that capture.
            doSetCancelForce();
        }
    }

    protected float     getInfluenceTime()
    {
        if ( null != affectedTarget )
        {
            if ( affectedTarget.IsFasterCapture() ) { return 0.5f; }
        }

        return INFLUENCE_TIME;
    }

    protected void      doSetCancelForce()
    {
        NeedCancel      = true;
    }

    protected void      doSetCapturedForce( int tID, Color tCR, bool tZeroVal = false )
    {
        // Example with fTime 2: the Influence1 slider gets max 2, is zeroed if requested and takes
        // the incoming team's color. Influence0 is set full, and a 2-second clockwise countdown
        // starts.
        var fTime       = getInfluenceTime();
        DesiredForce.TeamID     = tID;
        DesiredForce.TeamColor  = tCR;

        Slider dSlider  = Influence1.hudSlider;
        Image dImage    = Influence1.hudImage;
        dSlider.maxValue    = fTime;
        dSlider.value       = true == tZeroVal ? 0.0f : dSlider.value;
        dImage.color        = DesiredForce.TeamColor;

        Slider cSlider  = Influence0.hudSlider;
        cSlider.maxValue    = fTime;
        cSlider.value       = fTime;
        CurrClockwise       = true;
        CurrElapseTime      = fTime;

        NeedCancel          = false;
        NeedUpdateGraph     = true;
    }

    /// <summary>
    /// The loss mirrors capture: Influence1 shows the current owner's color and starts full if
    /// requested, Influence0 shows the new color, and the countdown runs counter-clockwise.
    /// </summary>
    protected void      doSetLostForce( int tID, Color tCR, bool tZeroVal = false )
    {
        var fTime       = getInfluenceTime();
        DesiredForce.TeamID     = tID;
        DesiredForce.TeamColor  = tCR;

        Slider dSlider  = Influence1.hudSlider;
        Image dImage    = Influence1.hudImage;
        dSlider.maxValue    = fTime;
        dSlider.value       = true == tZeroVal ? fTime : dSlider.value;
        dImage.color        = CurrForce.TeamColor;

        Slider cSlider  = Influence0.hudSlider;
        Image cImage    = Influence0.hudImage;
        cSlider.maxValue    = fTime;
        cSlider.value       = fTime;
        cImage.color        = tCR;

        CurrClockwise       = false;
        CurrElapseTime      = fTime;

        NeedCancel          = false;
        NeedUpdateGraph     = true;
    }

    protected void      doDesiredForce_Update()
    {
        Slider dSlider  = Influence1.hudSlider;
        float fValue    = dSlider.value;
        if ( CurrClockwise && dSlider.value < dSlider.maxValue )
        {
            // Clockwise, the value is max minus remaining time: with max 2 and 0.5 s left it is
            // 1.5. Counter-clockwise, the value equals the remaining time. The result is clamped
            // to 0..max.
            fValue      = dSlider.maxValue - CurrElapseTime;
        }
        else if ( !CurrClockwise && 0.0f < dSlider.value )
        {
            fValue      = CurrElapseTime;
        }
        fValue          = Mathf.Max( fValue, 0.0f );
        fValue          = Mathf.Min( fValue, dSlider.maxValue );
        dSlider.value   = fValue;
    }

    protected void      doDesiredForce_Cacnel()
    {
        Slider dSlider  = Influence1.hudSlider;
        float fValue    = dSlider.value;
        if ( CurrClockwise && 0.0f < dSlider.value )
        {
            fValue      = dSlider.maxValue - CurrElapseTime;
        }
        else if ( !CurrClockwise && dSlider.value < dSlider.maxValue )
        {
            fValue      = CurrElapseTime;
        }
        fValue          = Mathf.Max( fValue, 0.0f );
        fValue          = Mathf.Min( fValue, dSlider.maxValue );
        dSlider.value   = fValue;
    }

    protected void      doDesiredForce_Finished()
    {
        Image tImage    = Influence0.hudImage;
        tImage.color    = CurrForce.TeamColor;
    }

    protected void      doNotify_Dispatch()
    {
        if ( EState.CAPTURED == CurrState )
        {
            if ( null != affectedTarget ) { affectedTarget.Captured( CurrForce.TeamID ); }
        }
        else if ( EState.LOSTED == CurrState )
        {
            if ( null != affectedTarget ) { affectedTarget.Losted(); }
        }
    }

    protected void      doUpdate_ForceGraph( float fDeltaTime )
    {
        // The commit happens on the first fixed step after the countdown drops to zero or below.
        if ( 0.0f < CurrElapseTime )
        {
            CurrElapseTime  -= fDeltaTime;
            doDesiredForce_Update();
        }
        else
        {
            // State is committed before the image update and dispatch, so affectedTarget receives
            // the new owner's TeamID.
            CurrForce.CopyFrom( DesiredForce );
            CurrState   = DesiredState;

            doDesiredForce_Finished();
            doNotify_Dispatch();

            // error recover.
            CurrElapseTime  = 0.0f;
            CurrClockwise   = true;
            NeedCancel      = false;
            NeedUpdateGraph = false;
        }
    }

    protected void      doUpdate_CancelGraph( float fDeltaTime )
    {
        var fTime       = getInfluenceTime();
        // The cancel reuses doDesiredForce_Update, so as CurrElapseTime climbs back to fTime the
        // slider retraces its path. Example: clockwise at 1.5 of 2 returns to 0. The desired side
        // is then reset to the current one.
        if ( fTime > CurrElapseTime )
        {
            CurrElapseTime  += fDeltaTime;

            doDesiredForce_Update();
        }
        else
        {
            DesiredForce.CopyFrom( CurrForce );
            DesiredState    = CurrState;

            // error recover.
            CurrElapseTime  = 0.0f;
            CurrClockwise   = true;
            NeedCancel      = false;
            NeedUpdateGraph = false;
        }
    }

    protected void      doUpdate_Graph( float fDeltaTime )
    {
        if ( NeedUpdateGraph )
        {
            if ( !NeedCancel )
            {
                doUpdate_ForceGraph( fDeltaTime );
            }
            else
            {
                doUpdate_CancelGraph( fDeltaTime );
            }
        }
    }
};
