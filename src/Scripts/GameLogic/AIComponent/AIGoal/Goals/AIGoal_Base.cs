/*
 * Base state machine for AI goals: a goal starts Inactive, Process drives it and reports one of
 * four states, and Terminate cleans up. activateIfInactive lets Process call Activate lazily on
 * its first tick or after a reset. reactivateIfFailed turns Failed back into Inactive, so the next
 * Process runs Activate again instead of dropping the goal. AIGoal_Thinker.IsNotPresent compares
 * the integer type; the thinker uses -1 and aggression uses 1.
 */
using System;

public abstract class AIGoal_Base
{
    protected AIPlayer Instigator;
    protected int eType;
    protected E_STATE eStatus;

    //--------------------------------------------------
    public enum E_STATE
    {
        Inactive,
        Active,
        Completed,
        Failed
    }
    //--------------------------------------------------
    public AIGoal_Base(AIPlayer aCtl, int aType)
    {
        Instigator = aCtl;

        eType = aType;
        eStatus = E_STATE.Inactive;
    }
    //---------------------------------------------
    public int Type
    {
        get
        {
            return eType;
        }
    }

    public Boolean IsActive
    {
        get
        {
            return E_STATE.Active == eStatus;
        }
    }

    public Boolean IsInactive
    {
        get
        {
            return E_STATE.Inactive == eStatus;
        }
    }

    public Boolean IsCompleted
    {
        get
        {
            return E_STATE.Completed == eStatus;
        }
    }

    public Boolean HasFailed
    {
        get
        {
            return E_STATE.Failed == eStatus;
        }
    }
    //--------------------------------------------------
    public abstract E_STATE Process();
    public abstract void Activate();
    public abstract void Terminate();
    //--------------------------------------------------
    virtual public void PushSubgoal(AIGoal_Base sub)
    {
    }
    //--------------------------------------------------
    protected void activateIfInactive()
    {
        if (this.IsInactive)
        {
            // goal Activate
            Activate();
        }
    }

    protected void reactivateIfFailed()
    {
        if (this.HasFailed)
        {
            // Inactive - Reactivated
            eStatus = E_STATE.Inactive;
        }
    }
    //--------------------------------------------------
}
