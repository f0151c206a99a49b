/*
 * Gives GEM_GIVE money and gem score only to an agent controlled by an AIPlayer, and returns false
 * otherwise. Type 2 is set after base.Awake.
 */
using UnityEngine;

//! 宝石 (DroppedsBuilder.DroppedGEM)
public class APickup_Gems : APickup
{
    public override void Awake()
    {
        base.Awake();
        Type = 2;
    }

    protected override bool doGiveTo(AActor aActor)
    {
        AAgent aAgent = aActor as AAgent;
        AIPlayer aPlayer = (null != aAgent) ? aAgent.Controller as AIPlayer : null;
        if (null == aPlayer)
        {
            return false;
        }

        aPlayer.ChangeMoneys(GlobalConst.GEM_GIVE);
        aPlayer.ChangeScores(GlobalConst.SCORE_GEM);
        return true;
    }
}
