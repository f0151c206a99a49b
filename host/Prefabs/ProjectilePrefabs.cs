// FactoryProjectiles' Proj_* prefabs (AProjectile or ABomb with its movement, impact and timing components and a
// trigger collider on the projectile layer) and the effect prefabs ExplosionManager spawns.
using System.Collections.Generic;
using UnityEngine;
using static PrefabKit;

public class ProjectilePrefabs {
    // effects: a plain one for hits and deaths, a blast (AExplosion_Blast) for bombs and staff flames
    public readonly GameObject HitEffect = Effect("FX_Hit");
    public readonly GameObject DeathEffect = Effect("FX_Death");
    public readonly GameObject BombEffect = Effect("FX_BombExplode");
    /// <summary>
    /// The three flames differ only in the BlastRadius set on their AExplosion_Blast: 1, 1.5 and 2.
    /// Staff uses FlameTiny as the fireball's ExplodeClass and hands all three to WeaponMC_Staff.
    /// </summary>
    public readonly GameObject FlameTiny = Blast("FX_FlameTiny", 1f);
    public readonly GameObject FlameBuff = Blast("FX_FlameBuff", 1.5f);
    public readonly GameObject FlameBurn4 = Blast("FX_FlameBurn4", 2f);

    /// <summary>
    /// Each of these fields is set exactly once, in the constructor.
    /// </summary>
    public readonly GameObject Bomb, Arrow, Bullet, Knife, Rubber, Glodens, Fireball, LaserBeam, LightSword,
        GasBomb, Dynamite, SuperBomb, TraceMissile, DropBomb, SmallBomb;

    /// <summary>
    /// Field initializers run before this body. So HitEffect and BombEffect already exist when each
    /// Impact call below reads them.
    /// </summary>
    public ProjectilePrefabs() {
        // The float is the radius of the trigger sphere. Bullet-like shots get PC_ImpactBullet,
        // and bombs get PC_ImpactBomb.
        Bullet = Flying("Proj_BULLET", 0.12f, Impact<PC_ImpactBullet>);
        Arrow = Flying("Proj_ARROW", 0.15f, Impact<PC_ImpactBullet>);
        Knife = Flying("Proj_KNIFE", 0.15f, Impact<PC_ImpactBullet>);
        Rubber = Flying("Proj_RUBBER", 0.15f, Impact<PC_ImpactBullet>);
        Glodens = Flying("Proj_GLODENS", 0.2f, Impact<PC_ImpactBullet>);
        Fireball = Flying("Proj_FIREBALL", 0.25f, Impact<PC_ImpactBullet>);
        Bomb = Flying("Proj_BOMB", 0.25f, Impact<PC_ImpactBomb>);
        GasBomb = Flying("Proj_GASBOMB", 0.25f, Impact<PC_ImpactBomb>);
        Dynamite = Flying("Proj_DYNAMITE", 0.25f, DynamiteImpact);
        TraceMissile = Flying("Proj_TRACEMISSILE", 0.25f, Impact<PC_ImpactBomb>);
        SmallBomb = Flying("Proj_SMALL_BOMB", 0.2f, Impact<PC_ImpactBomb>);
        // Placed bombs share a fixed 0.3 radius and differ only in TimeLife.
        SuperBomb = Placed("Proj_SUPERSBOMB", 2f);
        DropBomb = Placed("Proj_DROP_BOMB", 1.5f);
        LightSword = Sword();
        LaserBeam = Laser();
    }

    /// <summary>
    /// Copies the fifteen projectile prefabs onto the factory's same-named fields. The effect
    /// prefabs are not passed this way.
    /// </summary>
    public void AssignTo(FactoryProjectiles f) {
        f.Proj_BOMB = Bomb;
        f.Proj_ARROW = Arrow;
        f.Proj_BULLET = Bullet;
        f.Proj_KNIFE = Knife;
        f.Proj_RUBBER = Rubber;
        f.Proj_GLODENS = Glodens;
        f.Proj_FIREBALL = Fireball;
        f.Proj_LASERBEAM = LaserBeam;
        f.Proj_LIGHTSWORD = LightSword;
        f.Proj_GASBOMB = GasBomb;
        f.Proj_DYNAMITE = Dynamite;
        f.Proj_SUPERSBOMB = SuperBomb;
        f.Proj_TRACEMISSILE = TraceMissile;
        f.Proj_DROP_BOMB = DropBomb;
        f.Proj_SMALL_BOMB = SmallBomb;
    }

    static GameObject Effect(string name) {
        return Root(name);
    }

    static GameObject Blast(string name, float radius) {
        GameObject go = Root(name);
        Set(go.AddComponent<AExplosion_Blast>(), "BlastRadius", radius);
        return go;
    }

    /// <summary>
    /// Puts the object on the projectile layer and adds the projectile class T. The last argument
    /// of Sphere makes the collider a trigger.
    /// </summary>
    static GameObject Projectile<T>(string name, float radius) where T : AProjectile {
        GameObject go = Root(name, Layers.Projectile);
        go.AddComponent<T>();
        Sphere(go, radius, true);
        return go;
    }

    // flies along its trajectory and ends on what its trigger touches, or at the end of its range
    GameObject Flying(string name, float radius, System.Action<GameObject> impact) {
        GameObject go = Projectile<AProjectile>(name, radius);
        go.AddComponent<PC_MovementBullet>();
        impact(go);
        return go;
    }

    // lies where it is dropped and goes off when its time is up
    GameObject Placed(string name, float timeLife) {
        // A placed bomb has no movement component. PC_TimingHit with TimeLife decides when it goes
        // off.
        GameObject go = Projectile<ABomb>(name, 0.3f);
        Set(go.AddComponent<PC_TimingHit>(), "TimeLife", timeLife);
        Impact<PC_ImpactBomb>(go);
        return go;
    }

    // the light saber's blade: stands still for a moment and cuts what its box sweeps
    GameObject Sword() {
        // The box shape is why this does not go through Projectile<T>, which only makes spheres.
        GameObject go = Root("Proj_LIGHTSWORD", Layers.Projectile);
        go.AddComponent<AProjectile>();
        Box(go, new Vector3(0.3f, 0.5f, 1.5f), true);
        // bDoNotMove keeps the standard bullet movement component but holds the blade in place.
        go.AddComponent<PC_MovementBullet>().bDoNotMove = true;
        var timing = go.AddComponent<PC_TimingImpact>();
        // A TimeLife of 0.3 is three SliceTime steps of 0.1.
        Set(timing, "TimeLife", 0.3f);
        Set(timing, "SliceTime", 0.1f);
        Impact<PC_ImpactBullet>(go);
        return go;
    }

    /// <summary>
    /// No collider is added here. The beam's reach comes from PC_MovementLaserBeam tracing against
    /// the TraceWall mask.
    /// </summary>
    GameObject Laser() {
        GameObject go = Root("Proj_LASERBEAM", Layers.Projectile);
        go.AddComponent<AProjectile>();
        Set(go.AddComponent<PC_MovementLaserBeam>(), "TRACE_WALL", (LayerMask)Layers.TraceWall);
        var timing = go.AddComponent<PC_TimingLaserImpact>();
        Set(timing, "TimeLife", 0.4f);
        Set(timing, "SliceTime", 0.1f);
        Impact<PC_ImpactBullet>(go);
        GameObject beam = Child(go.transform, "Beam");
        // global:: is required because, inside this class, the name LaserBeam refers to the field,
        // not to the component type.
        var laser = beam.AddComponent<global::LaserBeam>();
        beam.AddComponent<LineRenderer>().startWidth = 0.3f;
        laser.LaserStart = Child(beam.transform, "LaserStart").transform;
        laser.LaserImpact = Child(beam.transform, "LaserImpact").transform;
        return go;
    }

    /// <summary>
    /// Both the hit and crit effects get HitEffect, and ApplyExplode starts off false.
    /// </summary>
    void Impact<T>(GameObject go) where T : PC_Impact {
        T impact = go.AddComponent<T>();
        Set(impact, "FX_ImpactHited", HitEffect);
        Set(impact, "FX_ImpactCrit", HitEffect);
        Set(impact, "ApplyExplode", false);
        // The lookup uses the static type T. When T has no FX_ImpactExplode field, FindField
        // returns null and the bomb effect is skipped.
        var field = SceneKit.FindField(typeof(T), "FX_ImpactExplode");
        if (null != field) {
            field.SetValue(impact, BombEffect);
        }
    }

    // a dynamite splits into small bombs thrown from its fission points (0, 1 and 3 are used)
    void DynamiteImpact(GameObject go) {
        // The PC_ImpactBomb must be added first, so that the GetComponent call at the end finds
        // it.
        Impact<PC_ImpactBomb>(go);
        var points = new List<Transform>();
        float[,] xz = { { -0.5f, 0.5f }, { 0.5f, 0.5f }, { 0f, -0.5f }, { 0f, 0.7f } };
        for (int i = 0; i < 4; i++) {
            // Row i of xz holds the x and z offsets. For example, Fission3 sits at (0, 0, 0.7),
            // ahead of the body.
            points.Add(Child(go.transform, "Fission" + i, xz[i, 0], 0f, xz[i, 1]).transform);
        }
        Set(go.GetComponent<PC_ImpactBomb>(), "FissionOffset", points);
    }
}
