/*
 * Draws a revolver's ammunition on the HUD as a row of bullet icons cloned from a template, one
 * icon per round of capacity, with loaded rounds tinted ActiveColor and spent ones gray. Weapon
 * notifications from the base class drive it. Resets and ammo updates first size the row with
 * doUpdateAmmoMag and then recolor it with doUpdateAmmoClip. A reload starts a coroutine that
 * refills the icons one at a time. AmmoAll and AmmoImages grow together and are never shrunk, so
 * index i in one matches index i in the other.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class HUDMagClip_Revolver : HUDMagClip_Base
{
    [SerializeField]
    protected GameObject AmmoTemplate;
    [SerializeField]
    protected Transform AmmoParent;
    [SerializeField]
    protected Color ActiveColor;

    protected List<Transform> AmmoAll      = new List<Transform>();
    protected List<Image> AmmoImages       = new List<Image>();

    public override void ResetClip(Weapon aWeapon)
    {
        base.ResetClip(aWeapon);
       
        if (null != aWeapon)
        {
            doUpdateAmmoMag(aWeapon.AmmosComp);
            doUpdateAmmoClip(aWeapon.AmmosComp);
        }
    }

    public override void OnNotify_PlayOnce(Weapon aWeapon)
    {
        base.OnNotify_PlayOnce(aWeapon);
        doUpdateAmmoClip(aWeapon.AmmosComp);        
    }

    public override void OnNotify_AmmoReload(WeaponAmmunitionComponent AmmoComp, float reloadTime)
    {
        base.OnNotify_AmmoReload(AmmoComp, reloadTime);

        // Ends the step-by-step refill 0.1 seconds before the given reload time, so a 1.1 s reload
        // fills over 1.0 s.
        StartCoroutine(doReloadClip(AmmoComp,reloadTime - 0.1f));
    }

    public override void OnNotify_AmmoUpdated(WeaponAmmunitionComponent AmmoComp, float amount)
    {
        base.OnNotify_AmmoReload(AmmoComp, amount);

        doUpdateAmmoMag(AmmoComp);
        doUpdateAmmoClip(AmmoComp);
    }

    /// <summary>
    /// Spreads the refill evenly. With 6 icons and TotalAmmoForHUD 6 over 1.0 s, each 1/6 s wait
    /// lights one more icon, giving 1, 2, ... 6 loaded. When the clamped count is 0 the loop body
    /// never runs, so no wait happens.
    /// </summary>
    protected IEnumerator doReloadClip(WeaponAmmunitionComponent AmmoComp, float reloadTime)
    {
        int ammoNums        = AmmoAll.Count;
        int AmmoMagSize     = AmmoComp.TotalAmmoForHUD;
        AmmoMagSize         = Mathf.Min(ammoNums, AmmoMagSize);

        float preTime       = reloadTime / (float)AmmoMagSize;
        while (0 < AmmoMagSize)
        {
            yield return new WaitForSeconds(preTime);

            AmmoMagSize--;
            doUpdateClip(AmmoComp.TotalAmmoForHUD - AmmoMagSize);
        }
    }

    /// <summary>
    /// Makes TotalAmmoForHUD icons visible, cloning more from AmmoTemplate when the row is short.
    /// For example, capacity 8 with 6 icons shows all 6 and adds 2 more, while capacity 4 with 6
    /// icons shows icons 0 to 3 and hides 4 and 5.
    /// </summary>
    protected void doUpdateAmmoMag(WeaponAmmunitionComponent AmmoComp)
    {
        int ammoMags    = AmmoComp.TotalAmmoForHUD;
        int ammoNums    = AmmoAll.Count;

        for (int i = 0; i < ammoMags && i < ammoNums; i++)
        {
            AmmoAll[i].gameObject.SetActive(true);
        }

        if (ammoMags != ammoNums)
        {
            int activeMax = Mathf.Min(ammoMags, ammoNums);

            for (int i = activeMax; i < ammoNums; i++)
            {
                AmmoAll[i].gameObject.SetActive(false);
            }

            activeMax = (ammoMags - ammoNums);
            if (0 < activeMax)
            {
                GameObject pfAmmo;
                for (; 0 < activeMax; activeMax--)
                {
                    // Clones are parented with worldPositionStays false, so they take AmmoParent's
                    // layout instead of keeping the template's world position.
                    pfAmmo = GameObject.Instantiate(AmmoTemplate) as GameObject;
                    if (null != pfAmmo)
                    {
                        Transform trAmmo = pfAmmo.transform;
                        Image imgAmmo = trAmmo.GetComponent<Image>();

                        AmmoAll.Add(trAmmo);
                        AmmoImages.Add(imgAmmo);

                        trAmmo.SetParent(AmmoParent, false);
                        pfAmmo.SetActive(true);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Clamps the remaining count to the icon count because doUpdateClip indexes both lists
    /// directly up to its argument.
    /// </summary>
    protected void doUpdateAmmoClip(WeaponAmmunitionComponent AmmoComp)
    {
        int ammoNums = AmmoAll.Count;
        int ammoClip = AmmoComp.TotalRemainingAmmoForHUD;
        ammoClip = Mathf.Min(ammoClip, ammoNums);

        doUpdateClip(ammoClip);
    }

    /// <summary>
    /// Colors the first currAmmo icons ActiveColor and reactivates them, then grays every later
    /// icon. An icon whose Image is null is skipped in both passes.
    /// </summary>
    protected void doUpdateClip(int currAmmo)
    {
        int ammoNums = AmmoAll.Count;
        for (int i = 0; i < currAmmo; i++)
        {
            if (null != AmmoImages[i])
            {
                AmmoImages[i].color = ActiveColor;
                AmmoAll[i].gameObject.SetActive(true);
            }
        }

        // A negative count would start the gray pass at a negative index, so it is floored at 0,
        // which grays the whole row.
        currAmmo = Mathf.Max(0, currAmmo);
        for (int i = currAmmo; i < ammoNums; i++)
        {
            if (null != AmmoImages[i])
            {
                AmmoImages[i].color = Color.gray;
            }
        }
    }
}
