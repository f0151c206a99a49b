/*
 * Base class for weapon parts. AttachTo links the owning Weapon that subclasses read, and the
 * virtual hooks let each part react to initialization, reset, per-frame updates, activation and
 * putdown.
 */
using UnityEngine;

/// <summary>
/// 功能组件
/// </summary>
public abstract class WeaponComponent : MonoBehaviour
{
    protected WeaponComponent()
    {
    }

    public Weapon OwnerWeapon { get; private set; }

    public virtual void InitializeComponent() { }
    public virtual void ResetComponent() { }
    public virtual void UpdateComponent(float deltaTime) { }
    public virtual void NotifyActivate() { }
    public virtual void NotifyPutdown()
    {
        StopAllCoroutines();
    }

    public void AttachTo( Weapon thisWeapon )
	{
		OwnerWeapon = thisWeapon;
	}

    public void DeattachFrom( )
	{
		OwnerWeapon = null;
	}

}//WeaponComponent
