// FactoryWeapons.AllWeaponClass: the five weapons, index = WeaponID (0 gloves, 1 throw, 2 guns, 3 bows, 4 staffs).
// Each: Weapon + its WeaponFire_* + WeaponAmmunitionComponent + WeaponPC_* (bullet data) + WeaponMC_*, and the muzzles
// (children, forward = +z) in the order the fire and modifier components index them:
// 0 forward, 1 and 2 forward left/right, 3 and 4 left/right, 5 back, 6 and 7 diagonal (a modifier's MuzzleOff shifts this).
using System.Collections.Generic;
using UnityEngine;
using static PrefabKit;

public static class WeaponPrefabs {
    struct MuzzlePose {
        public float X, Z, Yaw;
    }

    static readonly MuzzlePose[] Poses = {
        new MuzzlePose { X = 0f, Z = 0.8f, Yaw = 0f }, new MuzzlePose { X = -0.25f, Z = 0.8f, Yaw = 0f },
        new MuzzlePose { X = 0.25f, Z = 0.8f, Yaw = 0f }, new MuzzlePose { X = -0.6f, Z = 0.2f, Yaw = -90f },
        new MuzzlePose { X = 0.6f, Z = 0.2f, Yaw = 90f }, new MuzzlePose { X = 0f, Z = -0.7f, Yaw = 180f },
        new MuzzlePose { X = -0.5f, Z = 0.6f, Yaw = -45f }, new MuzzlePose { X = 0.5f, Z = 0.6f, Yaw = 45f },
    };

    public static GameObject[] All(ProjectilePrefabs proj) {
        return new[] { Gloves(proj), Throw(proj), Guns(proj), Bows(proj), Staff(proj) };
    }

    internal static Weapon NewWeapon(string name, string weaponClass) {
        Weapon weapon = Root<Weapon>(name);
        weapon.WeaponClass = weaponClass;
        weapon.TRACE_BULLET = Layers.TraceBullet;
        weapon.AutoAim = true;
        Set(weapon, "CanMovingFire", true);
        return weapon;
    }

    // hitType: the weapon's first bullet (EWEAPON_BULLET), as the HIT_TYPE attribute the research changes;
    // charged: aimed with the stick and fired on release (NeedChargedTime)
    internal static T Fire<T>(Weapon weapon, EWEAPON_BULLET hitType, float range, float interval, float damage, float momentum,
            bool charged = false) where T : WeaponFireComponent {
        T fire = weapon.gameObject.AddComponent<T>();
        fire.NeedChargedTime = charged;
        fire.HitType = (int)hitType;
        fire.MaxFireRange = range;
        fire.MinFireRange = 0f;
        fire.MaxFireInterval = interval;
        fire.FireMultipleCount = 0;
        fire.FireMultipleTime = 0.1f;
        fire.HitDamage = damage;
        fire.HitMomentum = momentum;
        fire.HitRadius = 3f;
        fire.MuzzleActives = new List<int>();
        return fire;
    }

    internal static void Ammo(Weapon weapon, int magSize, float reloadTime) {
        var ammo = weapon.gameObject.AddComponent<WeaponAmmunitionComponent>();
        ammo.AmmoMagSize = magSize;
        ammo.AmmoSpareAmmo = 0;
        ammo.AmmoReloadTime = reloadTime;
    }

    internal static TProjectileData Data(EWEAPON_BULLET bullet, GameObject prefab, float speed, float range) {
        return new TProjectileData {
            TRACE_BULLET = Layers.TraceBullet, PrefabBullet = bullet, PrefabClass = prefab,
            InitialMoveSpeed = speed, MaxMoveSpeed = speed, MaxLimitDistance = range, ExplodeFactor = 1f,
        };
    }

    internal static T[] Muzzles<T>(Weapon weapon, int count) where T : Muzzle_Component {
        var muzzles = new T[count];
        for (int i = 0; i < count; i++) {
            MuzzlePose p = Poses[i % Poses.Length];
            GameObject go = Child(weapon.transform, "Muzzle" + i, p.X, 0f, p.Z);
            go.transform.localRotation = Quaternion.Euler(0f, p.Yaw, 0f);
            muzzles[i] = go.AddComponent<T>();
        }
        return muzzles;
    }

    // fists (muzzles 0, 1 the two hands), then the groups of knife (2..9), golden staff (10..13) and light saber (14..21)
    static GameObject Gloves(ProjectilePrefabs proj) {
        Weapon weapon = NewWeapon("Weapon_Gloves", "gloves");
        var fire = Fire<WeaponFire_Melee>(weapon, EWEAPON_BULLET.FIST, 1.6f, 0.5f, 60f, 6f);
        Set(fire, "FX_ImpactHited", proj.HitEffect);
        Set(fire, "FX_ImpactCrit", proj.HitEffect);
        Ammo(weapon, 1, 0f);
        weapon.gameObject.AddComponent<WeaponPC_Bullet>().BulletData = Data(EWEAPON_BULLET.FIST, null, 10f, 1.3f);
        weapon.gameObject.AddComponent<WeaponMC_Melee>();

        var muzzles = new Muzzle_Melee[22];
        for (int i = 0; i < muzzles.Length; i++) {
            Vector3 pos;
            float yaw = 0f;
            if (i < 2) {
                pos = new Vector3(0 == i ? -0.3f : 0.3f, 0f, 0.45f);
            }
            else {
                MuzzlePose p = Poses[(i < 10 ? i - 2 : i < 14 ? i - 10 : i - 14)];
                pos = new Vector3(p.X, 0f, p.Z * 0.7f);
                yaw = p.Yaw;
            }
            GameObject go = Child(weapon.transform, "Muzzle" + i, pos.x, pos.y, pos.z);
            go.transform.localRotation = Quaternion.Euler(0f, yaw, 0f);
            Sphere(go, 0.25f, true);
            var muzzle = go.AddComponent<Muzzle_Melee>();
            Set(muzzle, "PunchOff", pos);
            Set(muzzle, "MotionOff", pos + new Vector3(0f, 0f, 0.1f));
            muzzles[i] = muzzle;
        }
        fire.MuzzleInfos = muzzles;
        Set(fire, "MuzzleLightSwing", Inactive(Child(weapon.transform, "LightSwing")).transform);
        return weapon.gameObject;
    }

    // aimed with the stick, thrown on release; a bomb arcs to its landing point and blows up
    static GameObject Throw(ProjectilePrefabs proj) {
        Weapon weapon = NewWeapon("Weapon_Throw", "throw");
        var fire = Fire<WeaponFire_Thrower>(weapon, EWEAPON_BULLET.BOMB, 6f, 0.8f, 80f, 8f, true);
        Ammo(weapon, 3, 1.5f);
        TProjectileData data = Data(EWEAPON_BULLET.BOMB, proj.Bomb, 9f, 6f);
        data.bShouldApplyGravity = true;
        data.ProjectileGravityScale = 1f;
        data.bShouldExplode = true;
        data.ExplodeRadius = 1.5f;
        weapon.gameObject.AddComponent<WeaponPC_Bomb>().BulletData = data;
        var mc = weapon.gameObject.AddComponent<WeaponMC_Thrower>();
        var bombers = new GameObject[5];
        for (int i = 0; i < bombers.Length; i++) {
            bombers[i] = Child(weapon.transform, "Bomber" + i);
        }
        Set(mc, "BomberObjs", bombers);
        Muzzle_Bomber[] muzzles = Muzzles<Muzzle_Bomber>(weapon, 8);
        Set(muzzles[0], "bForward", true);
        fire.MuzzleInfos = muzzles;
        return weapon.gameObject;
    }

    // fires while the button is held, a magazine at a time, refilled over time
    static GameObject Guns(ProjectilePrefabs proj) {
        Weapon weapon = NewWeapon("Weapon_Guns", "guns");
        var fire = Fire<WeaponFire_Firearms>(weapon, EWEAPON_BULLET.BULLET, 8f, 0.25f, 30f, 3f);
        fire.PelletOffset = new List<Vector3>();
        Ammo(weapon, 6, 1.2f);
        weapon.gameObject.AddComponent<WeaponPC_Bullet>().BulletData = Data(EWEAPON_BULLET.BULLET, proj.Bullet, 18f, 8f);
        weapon.gameObject.AddComponent<WeaponMC_Firearms>();
        fire.MuzzleInfos = Muzzles<Muzzle_Firearms>(weapon, 8);
        return weapon.gameObject;
    }

    // drawn with the stick: the longer the pull (up to the fire interval) the farther and harder the arrow
    static GameObject Bows(ProjectilePrefabs proj) {
        Weapon weapon = NewWeapon("Weapon_Bows", "bows");
        var fire = Fire<WeaponFire_Bows>(weapon, EWEAPON_BULLET.ARROW, 9f, 0.6f, 70f, 5f, true);
        Ammo(weapon, 1, 0f);
        weapon.gameObject.AddComponent<WeaponRE_PullBow>();
        weapon.gameObject.AddComponent<WeaponPC_Arrows>().BulletData = Data(EWEAPON_BULLET.ARROW, proj.Arrow, 16f, 9f);
        Set(weapon.gameObject.AddComponent<WeaponMC_Bows>(), "BaseColor", Color.white);
        fire.MuzzleInfos = Muzzles<Muzzle_Component>(weapon, 8);
        return weapon.gameObject;
    }

    // aimed with the stick, a fireball that bursts into flames on release (flames while held with anti-gravity)
    static GameObject Staff(ProjectilePrefabs proj) {
        Weapon weapon = NewWeapon("Weapon_Staff", "staffs");
        var fire = Fire<WeaponFire_Staff>(weapon, EWEAPON_BULLET.FIREBALL, 7f, 0.5f, 60f, 4f);
        Set(fire, "StaffBody", Child(weapon.transform, "StaffBody").transform);
        Ammo(weapon, 3, 1.2f);
        TProjectileData data = Data(EWEAPON_BULLET.FIREBALL, proj.Fireball, 10f, 7f);
        data.bShouldExplode = true;               // the fireball bursts into flames (WeaponMC_Staff keeps ExplodeClass)
        data.ExplodeClass = proj.FlameTiny;
        data.ExplodeRadius = 1f;
        data.bShouldExplode_NotSelf = true;      // its flames spare the caster and the team
        data.bShouldExplode_NotTeamed = true;
        weapon.gameObject.AddComponent<WeaponPC_Bullet>().BulletData = data;
        var mc = weapon.gameObject.AddComponent<WeaponMC_Staff>();
        Set(mc, "BaseColor", Color.white);
        Set(mc, "FX_FlameTiny", proj.FlameTiny);
        Set(mc, "FX_FlameBuff", proj.FlameBuff);
        Set(mc, "FX_FlameBurn4", proj.FlameBurn4);
        fire.MuzzleInfos = Muzzles<Muzzle_Staff>(weapon, 8);
        return weapon.gameObject;
    }
}
