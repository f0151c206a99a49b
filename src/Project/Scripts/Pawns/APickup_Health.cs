using UnityEngine;

//! 血包 (DroppedsBuilder slot 1)
public class APickup_Health : APickup
{
    [SerializeField]
    protected int HealthValue = 100;

    public override void Awake()
    {
        base.Awake();
        Type = 1;
    }

    protected override bool doGiveTo(AActor aActor)
    {
        if (aActor.Health >= aActor.MaxHealth)
        {
            return false;
        }

        int addHP = HealthValue;
        AAgent aAgent = aActor as AAgent;
        AIPlayer aPlayer = (null != aAgent) ? aAgent.Controller as AIPlayer : null;
        if (null != aPlayer && null != aPlayer.ReasearchComp)
        {
            addHP += HealthValue * aPlayer.ReasearchComp.GiveHP_AddUP / 2;     // GIVEHP_ADDUP: +50% a level
        }
        aActor.ChangeHealth(addHP);
        return true;
    }
}
