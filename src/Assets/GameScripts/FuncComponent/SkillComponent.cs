/*
 * Abstract base for a soldier skill. Subclasses implement UseSkill, CancelSkill and TickSpecial,
 * and may override NotifyPawnDied and CalcActualDamage, which by default returns Amount unchanged.
 */
using UnityEngine;

public abstract class SkillComponent : MonoEnhance
{
    public int ID { get; protected set; }

    protected ASoldier Owner = null;
    protected float timeElapsed = 0.0f;
    protected float TimeDuration = 8;
    protected float BPConsume = 8;

    public bool CanUse { get; protected set; }
    public bool NeedTicked { get; protected set; }
    public bool NeedActualDamage { get; protected set; }

    /// <summary>
    /// Clears the owner, the elapsed time and the three flags, but keeps ID, TimeDuration and
    /// BPConsume.
    /// </summary>
    public virtual void Reinit()
    {
        Owner = null;
        timeElapsed = 0.0f;

        CanUse = false;
        NeedTicked = false;
        NeedActualDamage = false;
    }

    public void LoadFromTable(int ID)
    {
        
    }

    public abstract bool UseSkill(ASoldier aSoldier);
    public abstract void CancelSkill(ASoldier aSoldier);
    public virtual void NotifyPawnDied(ASoldier aSoldier, AController dmgKiller) { }
    public virtual int CalcActualDamage(ASoldier aSoldier, int Amount) { return Amount; }
    public abstract bool TickSpecial(ASoldier aSoldier, float fDeltaTime);
}
