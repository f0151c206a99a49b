/*
 * Moves the pawn backward by up to a set distance. On activation it asks the pawn for a reachable
 * spot behind it and queues a move to that spot, or completes at once if there is none. Process
 * runs the subgoal until it ends, and Terminate clears it.
 */
using UnityEngine;



public class AIGoal_BackOff : AIGoal_Composite
{
    protected float backMaxDist = 1.0f;

    public AIGoal_BackOff(AIPlayer aPlayer, float fDist = 0.0f)
        : base(aPlayer, 5)
    {
        backMaxDist = fDist;
    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;

        RemoveAllSubgoals();

        Robot_Analyzer aAnalyzer = Instigator.AnalyzerPtr;
        AAgent aPawn = Instigator.Pawn;

        Vector3 destPos = aPawn.Location;
        bool findBackArea = false;
        if (aPawn.CanStepBackward(ref destPos, backMaxDist))
        {
            findBackArea = true;

            PushSubgoal(new AIGoal_MoveToPosition(Instigator, destPos));
        }

        if (!findBackArea)
        {
            eStatus = E_STATE.Completed;
        }
    }

    public override E_STATE Process()
    {
        activateIfInactive();
        eStatus = ProcessSubgoals();

        return eStatus;
    }

    public override void Terminate()
    {
        eStatus = E_STATE.Completed;
        RemoveAllSubgoals();
    }
}
