/*
 * Base for explosion effects: Active sets hasActive and shows the game object, Deactive only
 * clears the flag and leaves the object active, SetOwner records owner and team ids (both -1 until
 * set), and each subclass implements Apply to judge damage from projectile data.
 */
using UnityEngine;


public abstract class AExplosion : MonoEnhance
{
    protected bool hasActive;
    protected int TeamID = -1;
    protected int OwnerID = -1;
    protected AExplosion()
    {

    }
    public virtual void Active()
    {
        hasActive = true;
        this.gameObject.SetActive(true);
    }

    public virtual void Deactive()
    {
        hasActive = false;
    }

    public void SetOwner(int ownerID, int teamID)
    {
        this.OwnerID = ownerID;
        this.TeamID = teamID;
    }

    public virtual void SetOwner(AActor aActor)
    {
        this.OwnerID = aActor.ActorID;
        this.TeamID = aActor.TeamID;
    }

    //--------------------------------------------------------------------

    //伤害判定用
    public abstract void Apply(TProjectileData baseData);
}
