/*
 * Forwards the bound soldier's weapon events to one ammo display chosen from a set of clip
 * widgets. ChangeWeapon moves the event subscriptions from the old weapon to the new one.
 * doShowClip then picks the first clip whose class list matches and hides the previous clip. Each
 * fire and ammo event is passed on to the current clip, if there is one. UnbindTarget resets and
 * hides the shown clip and clears the cached soldier, weapon and clip.
 */
using UnityEngine;

public class HUDMagAmmo : MonoBehaviour
{
    protected ASoldier bindTarget = null;
    protected Weapon currWeapon = null;

    [SerializeField] protected HUDMagClip_Base[] WeaponClip = null;
    protected HUDMagClip_Base currClip = null;

    /// <summary>
    /// Only clears the cached state; no clip is touched until the next ChangeWeapon.
    /// </summary>
    public void BindTarget(ASoldier aSoldier)
    {
        bindTarget = aSoldier;
        currWeapon = null;
        currClip = null;
    }

    public void UnbindTarget()
    {
        if(null != currClip)
        {
            currClip.ResetClip(currWeapon);
            currClip.gameObject.SetActive(false);
        }

        BindTarget(null);
    }

    public void ChangeWeapon(Weapon oldWeapon, Weapon newWeapon)
    {
        if(oldWeapon != newWeapon)
        {
            UnbindWeapon(oldWeapon);
        }

        currWeapon = newWeapon;
        BindWeapon(currWeapon);
        doShowClip(currWeapon);
    }

    public void BindWeapon(Weapon newWeapon)
    {
        if (null != newWeapon)
        {
            newWeapon.OnNotify_FireOnce += OnNotify_PlayOnce;
            newWeapon.OnNotify_FireStart += OnNotify_PlayStart;
            newWeapon.OnNotify_FireFinished += OnNotify_PlayFinished;
            newWeapon.OnNotify_AmmoReload += OnNotify_AmmoReload;
            newWeapon.OnNotify_AmmoUpdated += OnNotify_AmmoUpdated;
        }
    }

    public void UnbindWeapon(Weapon oldWeapon)
    {
        if(null != oldWeapon)
        {
            oldWeapon.OnNotify_AmmoReload -= OnNotify_AmmoReload;
            oldWeapon.OnNotify_AmmoUpdated -= OnNotify_AmmoUpdated;
            oldWeapon.OnNotify_FireOnce -= OnNotify_PlayOnce;
            oldWeapon.OnNotify_FireStart -= OnNotify_PlayStart;
            oldWeapon.OnNotify_FireFinished -= OnNotify_PlayFinished;
        }
    }

    protected void doShowClip(Weapon aWeapon)
    {
        // A null weapon is matched as an empty class name, so it finds a clip only if one lists an
        // empty string.
        string weaponClass = (null != aWeapon) ? aWeapon.WeaponClass : string.Empty;
        HUDMagClip_Base gClip = null;
        int size = WeaponClip.Length;
        // Scans in array order and stops at the first match, so when two clips list the same
        // class, the earlier one wins.
        for (int i = 0; i < size; i++)
        {
            if (WeaponClip[i].IsWeaponType(weaponClass))
            {
                gClip = WeaponClip[i];
                break;
            }
        }

        // On a switch, the old clip is reset with the incoming weapon and hidden, then the new
        // clip is reset and shown; staying on the same clip only resets it.
        if (gClip != currClip)
        {
            if(null != currClip)
            {
                currClip.ResetClip(aWeapon);
                currClip.gameObject.SetActive(false);
            }

            currClip = gClip;
            if(null != currClip)
            {
                currClip.ResetClip(aWeapon);
                currClip.gameObject.SetActive(true);
            }
        }
        else if (null != currClip)
        {
            currClip.ResetClip(aWeapon);
        }
    }

    public void OnNotify_PlayStart(Weapon aWeapon, float fireDelay)
    {
        if (null != currClip)
        {
            currClip.OnNotify_PlayStart(aWeapon, fireDelay);
        }
    }

    /// <summary>
    /// The muzzle index is not passed on; clips see only the weapon.
    /// </summary>
    public void OnNotify_PlayOnce(Weapon aWeapon, int muzzleID)
    {
        if (null != currClip)
        {
            currClip.OnNotify_PlayOnce(aWeapon);
        }
    }

    public void OnNotify_PlayFinished(Weapon aWeapon)
    {
        if (null != currClip)
        {
            currClip.OnNotify_PlayFinished(aWeapon);
        }
    }

    public void OnNotify_AmmoReload(WeaponAmmunitionComponent AmmoComp, float amount)
    {
        if (null != currClip)
        {
            currClip.OnNotify_AmmoReload(AmmoComp, amount);
        }
    }

    public void OnNotify_AmmoUpdated(WeaponAmmunitionComponent AmmoComp, float amount)
    {
        if (null != currClip)
        {
            currClip.OnNotify_AmmoUpdated(AmmoComp, amount);
        }
    }
}
