/*
 * Melee modifier that keeps several melee bullet types in step. Each bullet type uses its own
 * block of muzzles, selected by MuzzleOff. getPendingMuzzles lists which muzzles, relative to that
 * offset, should be active for the current forward, back and side counts. Bullet changes hand that
 * list to the melee fire component, and Glodens barrages activate any missing entries from it.
 * After attribute and bullet changes, the modifier repaints colors and decides whether the owner
 * may fire while moving. Backup and reset both force ForwardNums to 2, the default two forward
 * muzzles.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponMC_Melee : WeaponModifierComponent
{
    protected WeaponFire_Melee MeleeComp = null;

    public override void InitializeComponent()
    {
        base.InitializeComponent();
        MeleeComp = GetComponent<WeaponFire_Melee>();
    }
    public override void Modify_Weapons(EWEAPON_ATTRIB eID, float fFactor = 1.0f, int aOpp = 1)
    {
        base.Modify_Weapons(eID, fFactor, aOpp);
        switch (eID)
        {
            case EWEAPON_ATTRIB.FIRE_RANGE:
                {
                    int nID = (int)EWEAPON_ATTRIB.FIRE_RANGE;
                    // Range bonuses are summed in allCachedValue, and only half of the total is
                    // added to the backed-up base. For example, a base of 3 with bonuses totaling
                    // 2 gives a MaxFireRange of 4. The projectile's distance limit is set to the
                    // same value.
                    float nBaseValue = allBackValue[nID];
                    allCachedValue[nID] += (aOpp * fFactor);
                    FireComp.MaxFireRange = nBaseValue + allCachedValue[nID] * 0.5f;
                    if (null != ProjectileComp)
                    {
                        ProjectileComp.ProjData.MaxLimitDistance = FireComp.MaxFireRange;
                    }
                }
                break;
            case EWEAPON_ATTRIB.ZOOM_SCALE:
                {
                    // The increment is added to each Muzzle_Melee's current scale factor, so scale
                    // changes stack. Muzzles of any other type are skipped.
                    float fAddScale = (aOpp * fFactor);
                    for (int i = 0; i < FireComp.MuzzleCount; ++i)
                    {
                        Muzzle_Melee mm = FireComp.MuzzleInfos[i] as Muzzle_Melee;
                        if (null != mm)
                        {
                            float nScale = mm.ScaleFactor + fAddScale;
                            mm.SetScaleFactor(nScale);
                        }
                    }
                }
                break;
        }
        // Runs for every attribute, not only the two handled cases.
        doModifyBulletColor();
        doModifyMoveFire();
    }
    public override void Modify_Barrage(int aID, int aLV)
    {
        EWEAPON_BULLET eNow = ProjectileComp.ProjData.PrefabBullet;
        // Glodens bullets use their own barrage handling. For other bullets, FORWARD_3 is ignored
        // and the rest go to the base.
        if (ProjectileHelper.IsGlodens((int)eNow))
            doModifyGlodens_Barrage(aID, aLV);
        else if ((EWEAPON_BARRAGE)aID != EWEAPON_BARRAGE.FORWARD_3)
            base.Modify_Barrage(aID, aLV);

        // Once set to true, HasSameTime stays true here. It turns on when more than two forward
        // muzzles exist.
        if (MeleeComp.HasSameTime == false)
            MeleeComp.HasSameTime = 2 < FireComp.ForwardNums;

        switch ((EWEAPON_BARRAGE)aID)
        {
            case EWEAPON_BARRAGE.SIDE_4:
            case EWEAPON_BARRAGE.BACKWARD:
            case EWEAPON_BARRAGE.LEFT_RIGHT:
                {
                    MeleeComp.HasShifting = false;
                    MeleeComp.HasSameTime = true;
                }
                break;
        }
    }
    /// <summary>
    /// Returns muzzle indices relative to MuzzleOff for the current counts. For FIST, entries 0 and
    /// 1 are always listed. Other non-Glodens bullets list 1 and 2, plus 0 when ForwardNums is
    /// above 2. Then 5 is added for a back muzzle, 3 and 4 for LRNums 1, and 6 and 7 for LRNums 2;
    /// any other LRNums adds nothing. For Glodens, ForwardNums 3 with LRNums 2 gives 0, 1, 2, 3.
    /// </summary>
    protected List<int> getPendingMuzzles()
    {
        EWEAPON_BULLET eNow = ProjectileComp.ProjData.PrefabBullet;
        List<int> collect = new List<int>();
        if (eNow != EWEAPON_BULLET.GLODENS)
        {
            if (eNow == EWEAPON_BULLET.FIST)
            {
                collect.Add(0);
                collect.Add(1);
            }
            else
            {
                collect.Add(1);
                collect.Add(2);
                if (2 < FireComp.ForwardNums)
                    collect.Add(0);
            }
            if (0 < FireComp.BackNums)
                collect.Add(5);
            if (1 == FireComp.LRNums)
            {
                collect.Add(3);
                collect.Add(4);
            }
            else if (2 == FireComp.LRNums)
            {
                collect.Add(6);
                collect.Add(7);
            }
        }
        else
        {
            collect.Add(0);
            if (2 < FireComp.ForwardNums)
                collect.Add(1);
            for (int i = 0; i < FireComp.LRNums; ++i)
            {
                collect.Add(2 + i);
            }
        }
        return collect;
    }

    protected void doModifyGlodens_Barrage(int aID, int aLV)
    {
        switch ((EWEAPON_BARRAGE)aID)
        {
            // FORWARD, LEFT_RIGHT and SCATTERING take the upgrade level as the count. CONTINUE
            // fires aLV times, 0.2 s apart. BACKWARD, FORWARD_3 and SIDE_4 set fixed counts.
            case EWEAPON_BARRAGE.FORWARD: FireComp.ForwardNums = aLV; break;
            case EWEAPON_BARRAGE.CONTINUE:
                {
                    FireComp.FireMultipleCount = aLV;
                    FireComp.FireMultipleTime = 0.20f;
                }
                break;
            case EWEAPON_BARRAGE.LEFT_RIGHT: FireComp.LRNums = aLV; break;
            case EWEAPON_BARRAGE.SCATTERING: FireComp.LRNums = aLV; break;
            case EWEAPON_BARRAGE.BACKWARD: FireComp.BackNums = 1; break;
            case EWEAPON_BARRAGE.FORWARD_3: FireComp.ForwardNums = 3; break;
            case EWEAPON_BARRAGE.SIDE_4: { FireComp.BackNums = 1; FireComp.LRNums = 1; } break;
        }
        List<int> actives = getPendingMuzzles();
        if (0 < actives.Count)
        {
            for (int i = 0; i < actives.Count; ++i)
            {
                // The active list holds absolute indices, so the offset is added before the check.
                // This pass only activates muzzles; it never turns any off.
                int muzzle = actives[i] + MuzzleOff;
                if (!FireComp.MuzzleActives.Contains(muzzle))
                {
                    doActiveMuzzle(actives[i], false);
                }
            }
            FireComp.MuzzleActives.Sort();
        }
    }

    public override void Modify_Bullet(int aID)
    {
        EWEAPON_BULLET eNow = ProjectileComp.ProjData.PrefabBullet;
        base.Modify_Bullet(aID);

        EWEAPON_BULLET eID = (EWEAPON_BULLET)aID;

        bool bSaber = false;
        int nPrevOff = MuzzleOff;
        // Each bullet type has its own block of muzzles: FIST at 0, KNIFE at 2, GLODENS at 10 and
        // LIGHTSABER at 14. Any other bullet keeps the previous offset.
        if (eID == EWEAPON_BULLET.FIST)
            MuzzleOff = 0;
        else if (eID == EWEAPON_BULLET.KNIFE)
            MuzzleOff = 2;
        else if (eID == EWEAPON_BULLET.GLODENS)
            MuzzleOff = 10;
        else if (eID == EWEAPON_BULLET.LIGHTSABER)
        {
            bSaber = true;
            MuzzleOff = 14;
        }

        List<int> actives = getPendingMuzzles();
        // Hands the relative indices, the new offset and the saber flag to the melee fire
        // component, which applies the muzzle groups.
        MeleeComp.ActiveGroups(actives, MuzzleOff, bSaber);

        doModifyBulletColor();
        doModifyMoveFire();
    }

    /// <summary>
    /// Fist and knife allow firing while moving. Glodens allows it only with the AROUND trajectory,
    /// and the light saber never does. Every matched type also turns shifting off, and other bullet
    /// types are left unchanged.
    /// </summary>
    protected void doModifyMoveFire()
    {
        int nWeapon = (int)ProjectileComp.ProjData.PrefabBullet;
        if (ProjectileHelper.IsFist(nWeapon))
        {
            MeleeComp.HasShifting = false;
            OwnerWeapon.MovingFire = true;
        }
        else if (ProjectileHelper.IsKnife(nWeapon))
        {
            MeleeComp.HasShifting = false;
            OwnerWeapon.MovingFire = true;
        }
        else if (ProjectileHelper.IsGlodens(nWeapon))
        {
            MeleeComp.HasShifting = false;
            OwnerWeapon.MovingFire = false;
            if (ProjectileComp.ProjData.Trajectory == EWEAPON_TRAJECTORY.AROUND)
                OwnerWeapon.MovingFire = true;
        }
        else if (ProjectileHelper.IsLightSaber(nWeapon))
        {
            MeleeComp.HasShifting = false;
            OwnerWeapon.MovingFire = false;
        }
    }

    protected void doModifyBulletColor()
    {
        // Melee colors start white, and only a homing knife turns magenta. The muzzles take the
        // same color.
        ProjectileComp.ProjData.PrefabColor = Color.white;
        if (ProjectileHelper.IsKnife((int)ProjectileComp.ProjData.PrefabBullet))
        {
            if (ProjectileComp.ProjData.bShouldHoming)
                ProjectileComp.ProjData.PrefabColor = Color.magenta;
        }
        modifyMuzzleColor(ProjectileComp.ProjData.PrefabColor);
    }

    protected override void allValueBackup()
    {
        base.allValueBackup();
        // Forcing two forward muzzles after the base backup and reset matches getPendingMuzzles,
        // which lists only entries 1 and 2 until ForwardNums goes above 2.
        FireComp.ForwardNums = 2;
    }
    protected override void allValueReset()
    {
        base.allValueReset();
        FireComp.ForwardNums = 2;
    }
}
