/*
 * Gives experience and bean score only to an agent whose controller is an AIPlayer, and returns
 * false for any other actor. Type is set after base.Awake, so the base cannot overwrite it.
 */
using UnityEngine;

//! 经验豆 (DroppedsBuilder slot 0, the tutorial's Tuto_ExpBean)
public class APickup_ExpBean : APickup
{
    [SerializeField]
    protected float ExperValue = 10.0f;

    public override void Awake()
    {
        base.Awake();
        Type = 0;
    }

    protected override bool doGiveTo(AActor aActor)
    {
        AAgent aAgent = aActor as AAgent;
        AIPlayer aPlayer = (null != aAgent) ? aAgent.Controller as AIPlayer : null;
        if (null == aPlayer)
        {
            return false;
        }

        aPlayer.ChangeExper(ExperValue);
        aPlayer.ChangeScores(GlobalConst.SCORE_BEAN);
        return true;
    }
}
