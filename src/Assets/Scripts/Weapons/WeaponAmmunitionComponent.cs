/*
 * Tracks how many rounds a weapon has spent against a pool of magazine size plus spare rounds.
 * Every change is reported through the owning weapon's OnNotify_AmmoUpdated callback with the
 * signed change, or 0 for a plain refresh. AttachTo must have set OwnerWeapon before any notifying
 * method runs.
 */
using UnityEngine;

/// <summary>
/// 弹弹弹
/// </summary>
public class WeaponAmmunitionComponent : WeaponComponent
{
	public WeaponAmmunitionComponent()
	{
	}

    /// <summary>
    /// Counts spent rounds, not rounds left. For example, mag 5, spare 10 and 3 used give
    /// TotalAmmoForHUD 15 and TotalRemainingAmmoForHUD 12.
    /// </summary>
    public int AmmoUsedCount { get; protected set; }
	public int AmmoSpareAmmo;
	public int AmmoMagSize = 5;
	public float AmmoReloadTime;
    public bool CanReload { get { return (AmmoUsedCount > 0 && AmmoReloadTime > 0.0f) ; } }
    public int TotalAmmoForHUD { get { return AmmoMagSize + AmmoSpareAmmo; } }
    public int TotalRemainingAmmoForHUD { get { return (TotalAmmoForHUD - AmmoUsedCount); } }

    public override void InitializeComponent()
    {
        AmmoUsedCount = 0;
    }

    public override void ResetComponent()
    {
        AmmoUsedCount = 0;
    }

	public bool HasEnoughAmmo(int Amount = 0)
	{
		// Amounts below 1 are raised to 1, so the default call asks whether one more round fits:
		// with 15 total and 14 used, 15 >= 15 is true.
		Amount = Mathf.Max(Amount, 1);
		return (TotalAmmoForHUD >= (AmmoUsedCount + Amount));
	}

	public void ConsumeAmmo(int Amount)
    {
        if(AmmoMagSize > 0)
        {
            // With no reload time the used count never grows, but listeners still get the negative
            // change.
            if(AmmoReloadTime > 0.0f)
            {
		        AmmoUsedCount += Amount;
            }
            doAmmoUpdated( -Amount );
        }
    }

    public int AddAmmo(int Amount)
    {
        if(Amount <= 0 || 0 >= AmmoUsedCount )
        {
            return 0;
        }

        int nOld = AmmoUsedCount;
        // Refunds are clamped to [0, total]. With 3 used, adding 5 leaves 0 used and returns 3,
        // the amount actually restored.
        AmmoUsedCount -= Amount;
        AmmoUsedCount = Mathf.Max(0, AmmoUsedCount);
        AmmoUsedCount = Mathf.Min(TotalAmmoForHUD, AmmoUsedCount);

        int nDelta = (nOld - AmmoUsedCount);
        if(nDelta != 0)
        {
            doAmmoUpdated( nDelta );
        }
        return (nDelta);
    }

    public void ForceReload()
    {
        AmmoUsedCount = 0;
        doAmmoUpdated( 0 );
    }

    public void AmmoUpdated()
    {
        doAmmoUpdated( 0 );
    }

    protected void doAmmoUpdated(int amountAdded)
    {
        if(null != OwnerWeapon.OnNotify_AmmoUpdated)
        {
            OwnerWeapon.OnNotify_AmmoUpdated(this, amountAdded);
        }
    }

}//WeaponAmmunitionComponent
