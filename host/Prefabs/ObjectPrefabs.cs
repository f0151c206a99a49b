// FactoryObjects' prefabs by ObjectID: the buffs (BuffsComponent 10 slowed, 11 shock, 13 burn, 14 anti-damage,
// 15 invincible, 16 flying shoes) and the companions of research GET_SHIELD (90) and GET_SHURIKEN (91).
using UnityEngine;
using static PrefabKit;

public static class ObjectPrefabs {
    public static FactoryObjects.TObjectElem[] All(ProjectilePrefabs proj) {
        return new[] {
            Elem(10, Buff<BuffComp_Slowed>("Buff_Slowed", 10, "psBurn")),
            Elem(11, Buff<BuffComp_Shock>("Buff_Shock", 11, "psShock")),
            Elem(13, Buff<BuffComp_BurnFire>("Buff_BurnFire", 13, "psBurn")),
            Elem(14, AntiDamage()),
            Elem(15, Buff<BuffComp_Invincible>("Buff_Invincible", 15, "psShield")),
            Elem(16, Buff<BuffComp_FlyingShoes>("Buff_FlyingShoes", 16, "goTrail")),
            Elem(90, Shield()),
            Elem(91, Shuriken(proj)),
        };
    }

    static FactoryObjects.TObjectElem Elem(int id, GameObject prefab) {
        return new FactoryObjects.TObjectElem { ObjectID = id, ObjectClass = prefab };
    }

    // a buff with its effect child (hidden until the buff attaches)
    static GameObject Buff<T>(string name, int id, string effectField) where T : BuffComponent {
        GameObject go = Root(name);
        T buff = go.AddComponent<T>();
        Set(buff, "buffID", id);
        Set(buff, effectField, Inactive(Child(go.transform, "Effect")));
        return go;
    }

    static GameObject AntiDamage() {
        GameObject go = Root("Buff_AntiDamage");
        var buff = go.AddComponent<BuffComp_AntiDamage>();
        Set(buff, "buffID", 14);
        GameObject over = Inactive(Child(go.transform, "Over"));
        over.AddComponent<TweenScale>().enabled = false;
        Set(buff, "overBuff", over.AddComponent<SpriteRenderer>());
        return go;
    }

    // Companions orbit just outside the soldier's body (radius 0.5): RotRadius scales the 0.4 path.
    const float OrbitScale = 2.5f;

    // orbits its owner and flies onto enemy bullets near it, which end on it (its trigger at the muzzles' height)
    static GameObject Shield() {
        GameObject go = Root("Twin_Shield");
        var twin = go.AddComponent<ATwining_EyeG>();
        twin.IsProjectileTarget = true;
        twin.bCanBeDamaged = false;
        Set(twin, "TRACE_BULLET", (LayerMask)Layers.TraceProjectile);
        Set(twin, "RotRadius", OrbitScale);
        Sphere(go, 0.3f, true, 0.5f);
        return go;
    }

    // orbits its owner and, each time the owner's weapon fires, throws a knife the way the owner aims (its own
    // thrower, muzzle 0 turned to the owner's rotation, at the weapon socket's height; no reload time: endless)
    static GameObject Shuriken(ProjectilePrefabs proj) {
        GameObject go = Root("Twin_Shuriken");
        var twin = go.AddComponent<ATwining_EyeB>();
        Set(twin, "RotRadius", OrbitScale);
        Weapon weapon = WeaponPrefabs.NewWeapon("Weapon_Shuriken", "throw");
        weapon.transform.SetParent(go.transform, false);
        weapon.transform.localPosition = new Vector3(0f, 0.5f, 0f);
        var fire = WeaponPrefabs.Fire<WeaponFire_Thrower>(weapon, EWEAPON_BULLET.KNIFE, 6f, 0.1f, 30f, 2f);
        WeaponPrefabs.Ammo(weapon, 1, 0f);
        weapon.gameObject.AddComponent<WeaponPC_Bullet>().BulletData =
            WeaponPrefabs.Data(EWEAPON_BULLET.KNIFE, proj.Knife, 14f, 6f);
        fire.MuzzleInfos = WeaponPrefabs.Muzzles<Muzzle_Bomber>(weapon, 1);
        fire.MuzzleInfos[0].transform.localPosition = Vector3.zero;
        Set(twin, "CurrWeapon", weapon);
        return go;
    }
}
