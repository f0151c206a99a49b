/*
 * Shows ammo as a row of icons on top of the charge slider: one icon per round the weapon reports
 * for the HUD, lit for rounds left and grey for spent ones. The icon pool grows by cloning
 * AmmoTemplate under AmmoParent and never shrinks; surplus icons are hidden. On a reload, a
 * coroutine relights the icons one at a time across the reload time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HUDMagClip_Bomber : HUDMagClip_Charge
{
    [SerializeField] protected GameObject AmmoTemplate = null;
    [SerializeField] protected Transform AmmoParent = null;
    [SerializeField] protected Color ActiveColor;

    /// <summary>
    /// AmmoAll and AmmoImages are filled together, so one index refers to the same icon in both
    /// lists.
    /// </summary>
    protected List<Transform> AmmoAll = new List<Transform>();
    protected List<Image> AmmoImages = new List<Image>();

    public override void ResetClip(Weapon aWeapon)
    {
        base.ResetClip(aWeapon);

        if(null != aWeapon)
        {
            doUpdateAmmoMag(aWeapon.AmmosComp);
            doUpdateAmmoClip(aWeapon.AmmosComp);
        }
    }

    public override void OnNotify_PlayOnce(Weapon aWeapon)
    {
        base.OnNotify_PlayOnce(aWeapon);

        // Recolors after every shot, even for trace-missile weapons whose charge handling is
        // skipped in the base.
        doUpdateAmmoClip(aWeapon.AmmosComp);
    }

    public override void OnNotify_AmmoReload(WeaponAmmunitionComponent AmmoComp, float reloadTime)
    {
        base.OnNotify_AmmoReload(AmmoComp, reloadTime);

        // The refill animation ends 0.1 s before the reported reload time.
        StartCoroutine(doReloadClip(AmmoComp, reloadTime - 0.1f));
    }

    public override void OnNotify_AmmoUpdated(WeaponAmmunitionComponent AmmoComp, float amount)
    {
        base.OnNotify_AmmoReload(AmmoComp, amount);

        doUpdateAmmoMag(AmmoComp);
        doUpdateAmmoClip(AmmoComp);
    }

    protected IEnumerator doReloadClip(WeaponAmmunitionComponent AmmoComp, float reloadTime)
    {
        int ammoNums = AmmoAll.Count;
        int AmmoMagSize = AmmoComp.TotalAmmoForHUD;
        AmmoMagSize = Mathf.Min(ammoNums, AmmoMagSize);

        // With 4 rounds, 4 icons and 1.0 s, each step is 0.25 s and lights 1, 2, 3 and then 4
        // icons; with zero rounds the loop never runs.
        var preTime = reloadTime / AmmoMagSize;

        while(0 < AmmoMagSize)
        {
            yield return new WaitForSeconds(preTime);

            AmmoMagSize--;
            doUpdateClip(AmmoComp.TotalAmmoForHUD - AmmoMagSize);
        }
    }

    protected void doUpdateAmmoMag(WeaponAmmunitionComponent AmmoComp)
    {
        int magSize = AmmoComp.TotalAmmoForHUD;
        int ammoNums = AmmoAll.Count;

        // A magazine of 3 with 5 icons shows icons 0–2 and hides 3–4; a magazine of 6 with 4 icons
        // shows all 4 and clones 2 more.
        for (int i = 0; i < magSize && i < ammoNums; i++)
        {
            AmmoAll[i].gameObject.SetActive(true);
        }

        if (magSize != ammoNums)
        {
            int minNums = Mathf.Min(magSize, ammoNums);
            for (int i = minNums; i < ammoNums; i++)
            {
                AmmoAll[i].gameObject.SetActive(false);
            }

            minNums = magSize - ammoNums;
            while(0 < minNums)
            {
                GameObject gObj = GameObject.Instantiate(AmmoTemplate);
                if (gObj != null)
                {
                    Transform pTran = gObj.transform;
                    Image pImage = pTran.GetComponent<Image>();
                    AmmoAll.Add(pTran);
                    AmmoImages.Add(pImage);
                    pTran.SetParent(AmmoParent, false);
                    gObj.SetActive(true);
                }

                minNums--;
            }
        }
    }

    protected void doUpdateAmmoClip(WeaponAmmunitionComponent AmmoComp)
    {
        int ammoNums = AmmoAll.Count;
        // Remaining ammo is capped at the pool size so doUpdateClip stays within the lists.
        int currAmmo = AmmoComp.TotalRemainingAmmoForHUD;
        currAmmo = Mathf.Min(currAmmo, ammoNums);

        doUpdateClip(currAmmo);
    }

    protected void doUpdateClip(int currAmmo)
    {
        int ammoNums = AmmoAll.Count;

        // Icons below currAmmo get ActiveColor and are shown; the rest are greyed but keep their
        // visibility.
        for (int i = 0; i < currAmmo; i++)
        {
            if (null != AmmoImages[i])
            {
                AmmoImages[i].color = ActiveColor;
                AmmoAll[i].gameObject.SetActive(true);
            }
        }

        // A negative count is treated as zero, so every icon is greyed.
        currAmmo = Mathf.Max(0, currAmmo);
        for (int j = currAmmo; j < ammoNums; j++)
        {
            if (null != AmmoImages[j])
            {
                AmmoImages[j].color = Color.gray;
            }
        }
    }
}
