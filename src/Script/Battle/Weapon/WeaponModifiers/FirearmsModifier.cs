/*
 * Firearm modifier that couples bullet type, specify mode and barrage upgrades to the fire sound,
 * the active muzzle set and the ammo stats. Gatling (specify 3) and shotgun (specify 4) each
 * rebuild the muzzle layout and the forward count. After every barrage or specify change, magazine
 * size is set to the base magazine times the number of active muzzles, reload is scaled from the
 * forward count, and the ammo component is told to refresh. A laser beam keeps its own sound and
 * needs the parent flag, whatever the mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponMC_Firearms : WeaponModifierComponent
{
    protected WeaponFire_Firearms FirearmsComp = null;
    [SerializeField] protected AudioClip FireBaseSound;
    [SerializeField] protected AudioClip FireGatlinSound;
    [SerializeField] protected AudioClip FireShotSound;
    [SerializeField] protected AudioClip FireLaserSound;

    public override void InitializeComponent()
    {
        base.InitializeComponent();
        FirearmsComp = GetComponent<WeaponFire_Firearms>();
        FirearmsComp.FireSound = FireBaseSound;
    }

    public override void Modify_Bullet(int aID)
    {
        base.Modify_Bullet(aID);
        // NeedParent is cleared first so that switching away from the laser drops it. Only
        // LASERBEAM sets it again.
        FirearmsComp.NeedParent = false;

        // Sound priority is laser, then gatling, then shotgun, then base.
        EWEAPON_BULLET eID = (EWEAPON_BULLET)aID;
        if (eID == EWEAPON_BULLET.LASERBEAM)
        {
            FirearmsComp.NeedParent = true;
            FirearmsComp.FireSound = FireLaserSound;
        }
        else if (FirearmsComp.HasGatlin)
            FirearmsComp.FireSound = FireGatlinSound;
        else if (FirearmsComp.HasShotgun)
            FirearmsComp.FireSound = FireShotSound;
        else
            FirearmsComp.FireSound = FireBaseSound;
    }

    /// <summary>
    /// Reads the backed-up AMMO_SIZE value and takes 2 off in shotgun mode. For example, a base of
    /// 12 gives 10 with the shotgun.
    /// </summary>
    protected int getBaseMagSize()
    {
        int nID = (int)EWEAPON_ATTRIB.AMMO_SIZE;
        int nBaseValue = (int)allBackValue[nID];
        if (FirearmsComp.HasShotgun)
            nBaseValue -= 2;
        return nBaseValue;
    }
    public override void Modify_Barrage(int aID, int aLV)
    {
        base.Modify_Barrage(aID, aLV);

        EWEAPON_BARRAGE eID = (EWEAPON_BARRAGE)aID;
        switch (eID)
        {
            // These barrages add muzzles that fire together, so shots from all active muzzles go
            // out at once.
            case EWEAPON_BARRAGE.SIDE_4:
            case EWEAPON_BARRAGE.BACKWARD:
            case EWEAPON_BARRAGE.LEFT_RIGHT:
                {
                    FirearmsComp.HasSameTime = true;
                }
                break;
            default:
                break;
        }
        // For example, a base magazine of 10 with 3 active muzzles asks for 30. With ForwardNums
        // 3, the reload factor is 0.5 × 2 = 1.0.
        Modify_Weapons(EWEAPON_ATTRIB.AMMO_SIZE, getBaseMagSize() * FireComp.MuzzleActives.Count);
        Modify_Weapons(EWEAPON_ATTRIB.AMMO_RELOAD, 0.50f * (FireComp.ForwardNums - 1));
        AmmoComp.AmmoUpdated();
    }

    public override void Modify_Genius(int aID)
    {
        base.Modify_Genius(aID);
        if (aID == (int)EREASEARCH_UPGRADE.GENIUS_AFFLUENT)
        {
            FirearmsComp.HasGenius_Affluent = true;
        }
    }

    public override void Modify_Specify(int aID)
    {
        // The bullet type is read before the base call so that a laser beam keeps its laser sound
        // in either mode.
        EWEAPON_BULLET eNow = ProjectileComp.ProjData.PrefabBullet;

        base.Modify_Specify(aID);

        if (aID == 3)
        {
            if (eNow != EWEAPON_BULLET.LASERBEAM)
                FirearmsComp.FireSound = FireGatlinSound;
            FirearmsComp.HasGatlin = true;
            FirearmsComp.HasShotgun = false;
            FirearmsComp.HasSameTime = false;
            // Gatling turns off muzzles 3–5 and turns on 0–2, 6 and 7. It fixes three forward
            // barrels and clears pellet offsets, so each muzzle fires a single shot.
            doDeactiveMuzzle(3, false);
            doDeactiveMuzzle(4, false);
            doDeactiveMuzzle(5, false);
            doActiveMuzzle(0, false);
            doActiveMuzzle(1, false);
            doActiveMuzzle(2, false);
            doActiveMuzzle(6, false);
            doActiveMuzzle(7, false);

            FireComp.ForwardNums = 3;
            doApplyDamageAtten();
            // Sorted after the activation changes, so the active muzzles are kept in ascending
            // index order.
            FirearmsComp.MuzzleActives.Sort();
            FirearmsComp.PelletOffset.Clear();
        }
        else if (aID == 4)
        {
            if (eNow != EWEAPON_BULLET.LASERBEAM)
                FirearmsComp.FireSound = FireShotSound;
            FirearmsComp.HasGatlin = false;
            FirearmsComp.HasShotgun = true;
            FirearmsComp.HasSameTime = true;
            // Shotgun turns off muzzles 6 and 7 and counts forward barrels from whichever of
            // muzzles 0–2 stay active. Each muzzle then fires three pellets: one centered and two
            // offset 0.2 to either side on x.
            doDeactiveMuzzle(6, false);
            doDeactiveMuzzle(7, false);
            FirearmsComp.MuzzleActives.Sort();
            FireComp.ForwardNums = 0;
            if (FirearmsComp.MuzzleActives.Contains(0))
                FireComp.ForwardNums += 1;
            if (FirearmsComp.MuzzleActives.Contains(1))
                FireComp.ForwardNums += 1;
            if (FirearmsComp.MuzzleActives.Contains(2))
                FireComp.ForwardNums += 1;
            doApplyDamageAtten();

            FirearmsComp.PelletOffset = new List<Vector3>();
            FirearmsComp.PelletOffset.Add(Vector3.zero);
            FirearmsComp.PelletOffset.Add(new Vector3(-0.200f, 0f, 0f));
            FirearmsComp.PelletOffset.Add(new Vector3(+0.200f, 0f, 0f));
        }
        Modify_Weapons(EWEAPON_ATTRIB.AMMO_SIZE, getBaseMagSize() * FireComp.MuzzleActives.Count);
        // Specify 0 uses a fixed factor of 4, giving 2.0. Other ids use ForwardNums − 1, which is
        // −0.5 when no forward muzzle is active.
        Modify_Weapons(EWEAPON_ATTRIB.AMMO_RELOAD, 0.50f * (aID == 0 ? 4 : FireComp.ForwardNums - 1));
        AmmoComp.AmmoUpdated();
    }
}
