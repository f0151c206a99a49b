/*
 * Heals any actor by HealthValue, but returns false and gives nothing at full health. Type 1 is
 * set after base.Awake.
 */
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

        aActor.ChangeHealth(HealthValue);
        return true;
    }
}
