/*
 * Bow modifier that keeps projectile damage attenuation and colors in step with upgrades. After
 * each attribute change it recomputes the attenuation, and when the value differs it replays
 * HIT_DAMAGE through the base with a zero factor. The arrow and muzzle color is repainted after
 * initialization, attribute changes and bullet changes. Specify choices switch between sniper,
 * long-range and default modes, which also set whether the owner can fire while moving.
 */
using UnityEngine;

public class WeaponMC_Bows : WeaponModifierComponent
{
    protected WeaponFire_Bows BowsComp = null;
    [SerializeField] protected Color BaseColor;
    [SerializeField] protected Sprite ARROW;

    public override void InitializeComponent()
    {
        base.InitializeComponent();
        BowsComp = GetComponent<WeaponFire_Bows>();
        doModifyBulletColor();
    }
    public override void Modify_Weapons(EWEAPON_ATTRIB eID, float fFactor = 1.0f, int aOpp = 1)
    {
        base.Modify_Weapons(eID, fFactor, aOpp);

        if (null != ProjectileComp)
        {
            // Attenuation is stored in fDamageAtten, so the HIT_DAMAGE replay below runs only when
            // the value really changes.
            float fDamageNow = doGetDamageAtten(0);
            if (fDamageNow != fDamageAtten)
            {
                fDamageAtten = fDamageNow;
                base.Modify_Weapons(EWEAPON_ATTRIB.HIT_DAMAGE, 0f);
            }
        }

        doModifyBulletColor();
    }

    /// <summary>
    /// Color starts from BaseColor and is changed only for ARROW bullets, where the first match
    /// wins in this order: sniper, HitAddit 1, 2 and 3, boomerang trajectory, homing. For example,
    /// a homing sniper arrow is red, not magenta. The muzzle is given the same color.
    /// </summary>
    protected void doModifyBulletColor()
    {
        ProjectileComp.ProjData.PrefabColor = BaseColor;
        if (ProjectileComp.ProjData.PrefabBullet == EWEAPON_BULLET.ARROW)
        {
            if (this.HasSniper)
                ProjectileComp.ProjData.PrefabColor = Color.red;
            else if (FireComp.HitAddit == 1)
                ProjectileComp.ProjData.PrefabColor = new Color32(255, 255, 0, 255);
            else if (FireComp.HitAddit == 2)
                ProjectileComp.ProjData.PrefabColor = Color.cyan;
            else if (FireComp.HitAddit == 3)
                ProjectileComp.ProjData.PrefabColor = new Color32(0x40, 0x40, 0xC4, 255);
            else if (ProjectileComp.ProjData.Trajectory == EWEAPON_TRAJECTORY.BOOMERANG)
                ProjectileComp.ProjData.PrefabColor = Color.green;
            else if (ProjectileComp.ProjData.bShouldHoming)
                ProjectileComp.ProjData.PrefabColor = Color.magenta;
        }
        modifyMuzzleColor(ProjectileComp.ProjData.PrefabColor);
    }

    public override void Modify_Barrage(int aID, int aLV)
    {
        EWEAPON_BARRAGE eID = (EWEAPON_BARRAGE)aID;
        // SIDE_4 barrage upgrades never reach the base for bows; every other barrage is passed
        // through.
        if (eID != EWEAPON_BARRAGE.SIDE_4)
        {
            base.Modify_Barrage(aID, aLV);
        }
    }
    public override void Modify_Bullet(int aID)
    {
        base.Modify_Bullet(aID);

        doModifyBulletColor();
    }

    public override void Modify_Specify(int aID)
    {
        base.Modify_Specify(aID);

        // 1 selects sniper mode with no moving fire, 2 selects long range with moving fire, and
        // any other id clears both modes and allows moving fire.
        if (aID == 1)
        {
            OwnerWeapon.MovingFire = false;
            HasSniper = true;
            HasLongRange = false;
        }
        else if (aID == 2)
        {
            OwnerWeapon.MovingFire = true;
            HasSniper = false;
            HasLongRange = true;
        }
        else
        {
            OwnerWeapon.MovingFire = true;
            HasSniper = false;
            HasLongRange = false;
        }
    }

}
