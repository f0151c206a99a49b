using UnityEngine;

//! attack tactics queued in order: fire first, then move
public abstract class AIGoal_AttackTarget : AIGoal_Composite
{
    /// <summary>
    /// Used both for the side step and for the back-off fallback.
    /// </summary>
    protected float DodgeDist = 1.5f;

    public AIGoal_AttackTarget(AIPlayer aPlayer, int aType)
        : base(aPlayer, aType)
    {
    }

    protected void doTactics_SingleShot(AIRobot aRobot, AAgent aPawn)
    {
        QueueSubgoal(new AIGoal_SingleShot(Instigator));
    }

    // gatling or shotgun: fire the clip
    protected void doTactics_MultipleShot(AIRobot aRobot, AAgent aPawn)
    {
        QueueSubgoal(new AIGoal_MultipleShot(Instigator));
    }

    // step aside (or back) after firing; LOW robots stand still
    protected void doTactics_Dodge(AIRobot aRobot, AAgent aPawn)
    {
        if (null == aPawn || (null != aRobot && aRobot.IsAILow))
        {
            return;
        }

        Vector3 stepPos = aPawn.Location;
        bool toLeft = RandomUtility.Bool();
        // Tries the randomly chosen side first, then the other; backs off only when neither side
        // is open.
        if ((toLeft ? aPawn.CanStepLeft(ref stepPos, DodgeDist) : aPawn.CanStepRight(ref stepPos, DodgeDist)) ||
            (toLeft ? aPawn.CanStepRight(ref stepPos, DodgeDist) : aPawn.CanStepLeft(ref stepPos, DodgeDist)))
        {
            QueueSubgoal(new AIGoal_SeekToPos(Instigator, stepPos));
        }
        else
        {
            QueueSubgoal(new AIGoal_BackOff(Instigator, DodgeDist));
        }
    }

    // get away from where the shot lands (fDist < 0: the fire range), then wait fDelay
    protected void doTactics_Arrive(AIRobot aRobot, AAgent aPawn, float fDist, float fDelay)
    {
        if (null == aPawn)
        {
            return;
        }

        // Any fDist of zero or less backs off by FireRange.
        float backDist = (0.0f < fDist) ? fDist : aPawn.FireRange;
        QueueSubgoal(new AIGoal_BackOff(Instigator, backDist));
        // Queued after the back-off; no wait is added for a zero or negative delay.
        if (0.0f < fDelay)
        {
            QueueSubgoal(new AIGoal_WaitTime(Instigator, fDelay));
        }
    }
}
