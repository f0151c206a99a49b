/*
 * Runs melee attacks as a timed queue of per-muzzle strikes. A fire request picks one of three
 * patterns from the bullet type (Glodens, light saber, or paired muzzles), computes a strike
 * duration and pushes pooled entries with due times into PendingMuzzles. Each update pops the
 * entries that are due, fires them against a restored copy of the projectile data, then ticks the
 * muzzles that are mid-punch. Light-saber strikes spawn a projectile and tween the swing
 * transform; other strikes play a punch on the muzzle, and hits are reported back through
 * ProcessHit.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class WeaponFire_Melee : WeaponFireComponent {
    [SerializeField] protected AudioClip SFX_Hited;

    [SerializeField] protected GameObject FX_ImpactCrit;
    [SerializeField] protected GameObject FX_ImpactHited;

    /// <summary>
    /// Its ProjData is read for the bullet type and trajectory, and is rewritten and restored
    /// around every queued strike.
    /// </summary>
    protected WeaponProjectileComponent ProjectileComp;

    /// <summary>
    /// When true, the second muzzle in a paired attack strikes together with the first, not one
    /// duration later.
    /// </summary>
    public bool HasSameTime = false;
    public bool HasMotion = true;
    public bool HasShifting = true;

    /// <summary>
    /// Only the light-saber pattern sets this, to the time its last queued swing ends; IsFiring
    /// compares it with Time.time.
    /// </summary>
    protected float nextFireTime = 0.0f;
    

    /// <summary>
    /// Moved and rotated only by doLightSaber_Swing; ActiveGroups puts it back at local (-0.5, 0,
    /// 0), the pose the swing tween ends in.
    /// </summary>
    [SerializeField] protected Transform MuzzleLightSwing;
    [SerializeField] protected List<int>[] MuzzleGroups;

    protected float    realDuraFactor = 0f;                // 动态时间系数   
    /// <summary>
    /// These two hold the strike being fired while doUpdatePendingFire runs; doFireAmmunition and
    /// doNotify_FireOnce read them.
    /// </summary>
    protected int      nextActiveMuzzle = 0;
    
    /// <summary>
    /// Snapshot of ProjectileComp.ProjData, so each queued strike starts from the same data.
    /// </summary>
    protected TProjectileData BKData = null;
    /// <summary>
    /// One scheduled strike: when it is due, which muzzle fires, and the duration passed to its
    /// punch.
    /// </summary>
    protected class TPendingMuzzle {
        public float NextTime;
        public int   ActiveMuzzle;
        public float RealDuration;
    }
    /// <summary>
    /// Only the front entry is checked for being due, so this relies on entries being added in time
    /// order, which every doFireMelee_ pattern does.
    /// </summary>
    protected List<TPendingMuzzle> PendingMuzzles = null;
    protected ObjectPool<TPendingMuzzle> PendingCaches = null;

    public override void InitializeComponent() {
        base.InitializeComponent();

        ProjectileComp = gameObject.GetComponent<WeaponProjectileComponent>();
        HasMotion = true;
        HasShifting = false;
        HasSameTime = false;
        nextFireTime = 0f;

        nextActiveMuzzle = 0;
        realDuraFactor = 0f;

        BKData = new TProjectileData();
        PendingMuzzles = new List<TPendingMuzzle>();
        PendingCaches = new ObjectPool<TPendingMuzzle>(8);

        ActiveMuzzle(0, true);
        ActiveMuzzle(1, true);
        for ( int i = 0; i < MuzzleInfos.Length; ++i ) {
            Muzzle_Melee mMuzzle = MuzzleInfos[i] as Muzzle_Melee;
            if ( null != mMuzzle ) {
                mMuzzle.SetScaleFactor( 0 );
                mMuzzle.SetParentComp(this);
            }
        }
    }
    public override void UpdateComponent(float deltaTime) {
        base.UpdateComponent(deltaTime);

        // Strikes that come due this frame start before the muzzle update, so a new punch is
        // ticked in the same frame.
        doUpdatePendingFire();

        for ( int i = 0; i < MuzzleActives.Count; ++i ) {
            int muzzleId = MuzzleActives[i];
            Muzzle_Melee mMuzzle = MuzzleInfos[muzzleId] as Muzzle_Melee;
            if (null != mMuzzle && mMuzzle.IsPunched) {
                mMuzzle.UpdateMuzzle(deltaTime);
            }
        }
    }

    public override void NotifyActivate() {
        base.NotifyActivate();

        nextActiveMuzzle    = 0;
        nextFireTime        = 0;
        realDuraFactor      = 0;

        MuzzleLightSwing.gameObject.SetActive( false );
    }
    
    public override void NotifyPutdown() {
        MuzzleLightSwing.gameObject.SetActive( false );
        // 停止火
        for ( int i = 0; i < MuzzleInfos.Length; ++i ) {
            Muzzle_Melee mMuzzle = MuzzleInfos[i] as Muzzle_Melee;
            if ( null != mMuzzle ) {
                mMuzzle.PlayStop();
            }
        }

        base.NotifyPutdown();
    }

    /// <summary>
    /// Swaps the active muzzle set: each id is shifted by MuzzleOff and the list is sorted so index
    /// 0 is the lowest id. Queued strikes from the old set go back to the pool and are not fired.
    /// </summary>
    public void ActiveGroups( List<int> PendingActives, int MuzzleOff, bool swingLightSaber ) {
        ClearActiveMuzzle();

        int count = PendingActives.Count;
        for (int i = 0; i < count; ++i) {
            int muzzle = PendingActives[i];
            ActiveMuzzle( MuzzleOff + muzzle, false );
        }
        MuzzleActives.Sort();

        count = PendingMuzzles.Count;
        for (int i = 0; i < count; ++i) {
            PendingCaches.Store( PendingMuzzles[i] );
        }
        PendingMuzzles.Clear();

        ProjectileComp.ProcessFireData(1, 1);

        MuzzleLightSwing.gameObject.SetActive( swingLightSaber );
        if ( swingLightSaber ) {
            MuzzleLightSwing.localPosition = Vector3.left * 0.5f;
            MuzzleLightSwing.localRotation = Quaternion.identity;
        }
    }

    protected bool isWeaponLightSaber() {
        int Bullet = (int)ProjectileComp.ProjData.PrefabBullet;
        return ProjectileHelper.IsLightSaber( Bullet );
    }

    /// <summary>
    /// A light saber counts as firing until its scheduled swings have run out; other weapons count
    /// as firing while any active muzzle reports IsFiring.
    /// </summary>
    public override bool IsFiring() {
        bool isFiring = false;

        int Bullet = (int)ProjectileComp.ProjData.PrefabBullet;
        if ( ProjectileHelper.IsLightSaber(Bullet) ) {
            isFiring = (nextFireTime > Time.time);
        } else {
            for (int i = 0; i < MuzzleActives.Count; ++i) {
                int muzzleId = MuzzleActives[i];
                Muzzle_Melee mMuzzle = MuzzleInfos[muzzleId] as Muzzle_Melee;
                if ( null != mMuzzle && mMuzzle.IsFiring ) {
                    isFiring = true;
                    break;
                }
            }
        }

        return isFiring;
    }

    public override void StartFire() {
        base.StartFire();
        doFireMelee();
    }

    /// <summary>
    /// Scales the current fire interval by weapon type. With an interval of 0.4: Glodens gives 2.0,
    /// or 1.0 unless the trajectory is K_ZONG; a fist gives 0.2, and with AROUND 0.3, which is
    /// raised to the 0.5 floor; another AROUND weapon that isn't a light saber gives 0.6.
    /// </summary>
    protected float getFireDuration() {
        EWEAPON_TRAJECTORY Trajectory = ProjectileComp.ProjData.Trajectory;
        int Bullet = (int)ProjectileComp.ProjData.PrefabBullet;
        float duration = getCurrFireInterval();
        if ( ProjectileHelper.IsGlodens(Bullet) ) {
            duration *= 5f;
            if ( Trajectory != EWEAPON_TRAJECTORY.K_ZONG ) {
                duration /= 2f;
            }
        } else {
            if ( ProjectileHelper.IsFist(Bullet) ) {
                duration *= 0.5f;
            }
            // 重击有滞后
            if ( Trajectory == EWEAPON_TRAJECTORY.AROUND ) {
                if ( !ProjectileHelper.IsLightSaber(Bullet) ) {
                    duration *= 1.5f;
                    duration = Mathf.Max(0.5f, duration);
                }
            }
        }
        return duration;
    }

    protected void doFireMelee() {
        int Bullet = (int)ProjectileComp.ProjData.PrefabBullet;
        if ( ProjectileHelper.IsGlodens(Bullet) ) {
            doFireMelee_Glodens();

        } else if ( ProjectileHelper.IsLightSaber(Bullet) ) {
            doFireMelee_Lightsaber();

        } else {
            int multipleCount = FireMultipleCount;
            doFireMelee_One2One( multipleCount );
        }
    }

    /// <summary>
    /// Runs multipleCount + 1 rounds. The first muzzle strikes at the round offset and the rest one
    /// starting duration later. Each round adds duration + 0.15 to the offset and takes 0.05 off
    /// the duration, down to 0.05. With 0.4 and multipleCount 1, strikes fall at t, t+0.4, t+0.55
    /// and t+0.95, the last two with duration 0.35.
    /// </summary>
    protected void doFireMelee_One2One(int multipleCount) {
        int muzzleCount = MuzzleActives.Count;
        float duraFactor = getFireDuration();
        float curr = Time.time;
        float nextOffset = 0;
        float lastDelay = HasSameTime ? 0 : duraFactor;
        for ( int u = 0; u <= multipleCount; ++u ) {
            doActiveFireMuzzle(MuzzleActives[0], curr + nextOffset, duraFactor);
            doActiveFireMuzzle(MuzzleActives[1], curr + lastDelay + nextOffset, duraFactor);
            // Muzzles after the first two are queued only if they are Muzzle_Melee.
            for (int i = 2; i < muzzleCount; ++i) {
                int actMuzzle = MuzzleActives[i];
                Muzzle_Melee mMuzzle = MuzzleInfos[actMuzzle] as Muzzle_Melee;
                if ( null != mMuzzle ) {
                    doActiveFireMuzzle(actMuzzle, curr + lastDelay + nextOffset, duraFactor);
                }
            }
            nextOffset += duraFactor + 0.15f;
            duraFactor = Mathf.Max(0.05f, duraFactor - 0.05f);
        }
    }

    /// <summary>
    /// Every active muzzle strikes together in each round, rounds are (duration + 0.15) apart, and
    /// the duration stays the same.
    /// </summary>
    protected void doFireMelee_Glodens() {
        float duraFactor = getFireDuration();
        float curr = Time.time;

        int muzzleCount = MuzzleActives.Count;
        for ( int u = 0; u <= FireMultipleCount; ++u ) {
            for ( int i = 0; i < muzzleCount; ++i ) {
                doActiveFireMuzzle(MuzzleActives[i], curr + (duraFactor + 0.15f) * u, duraFactor);
            }
        }
    }

    /// <summary>
    /// Rounds are spaced as in the Glodens pattern. nextFireTime ends at now + (FireMultipleCount +
    /// 1) × (duration + 0.15): with 0.3 and no extra count, IsFiring stays true for 0.45 s.
    /// </summary>
    protected void doFireMelee_Lightsaber() {
        float duraFactor = getFireDuration();
        float curr = Time.time;
        float NextOff = 0f;

        int muzzleCount = MuzzleActives.Count;
        nextFireTime = Time.time;
        for ( int u = 0; u <= FireMultipleCount; ++u ) {
            for ( int i = 0; i < muzzleCount; ++i ) {
                doActiveFireMuzzle(MuzzleActives[i], curr + NextOff, duraFactor);
            }
            NextOff += duraFactor + 0.15f;
        }
        nextFireTime += NextOff;
    }

    protected void doActiveFireMuzzle(int actMuzzle, float actTime, float duraFactor) {
        TPendingMuzzle t   = PendingCaches.New();
        t.NextTime = actTime;
        t.ActiveMuzzle = actMuzzle;
        t.RealDuration = duraFactor;
        PendingMuzzles.Add( t );
    }
    
    /// <summary>
    /// Each due strike copies BKData back into ProjData before ProcessFireData, so changes made
    /// while firing one strike don't carry into the next. The data and both fields are restored
    /// after the loop.
    /// </summary>
    protected void doUpdatePendingFire() {
        // 临时记录下来，防止子弹赋值被覆盖
        int BakActive = nextActiveMuzzle;
        float BakFactor = realDuraFactor;
        float actTime = Time.time;

        BKData.CopyFrom( ProjectileComp.ProjData );
        while ( null != PendingMuzzles && 0 < PendingMuzzles.Count && actTime >= PendingMuzzles[0].NextTime ) {
            TPendingMuzzle pending = PendingMuzzles[0];
            nextActiveMuzzle = pending.ActiveMuzzle;
            realDuraFactor = pending.RealDuration;
            ProjectileComp.ProjData.CopyFrom( BKData );
            ProjectileComp.ProcessFireData(1, 1);

            // The muzzle id is set after ProcessFireData, so that call can't overwrite it.
            ProjectileComp.ProjData.MuzzleID = nextActiveMuzzle;
            FireAmmunition();

            PendingCaches.Store( PendingMuzzles[0] );
            PendingMuzzles.RemoveAt( 0 );
        }

        ProjectileComp.ProjData.CopyFrom( BKData );
        nextActiveMuzzle = BakActive;
        realDuraFactor = BakFactor;
    }

    protected override void doNotify_FireOnce() {
        if ( null != OwnerWeapon.OnNotify_FireOnce ) {
            OwnerWeapon.OnNotify_FireOnce( OwnerWeapon, nextActiveMuzzle );
        }
    }

    public override void doFireAmmunition() {
        int Bullet = (int)ProjectileComp.ProjData.PrefabBullet;
        if ( ProjectileHelper.IsLightSaber(Bullet) ) {
            doLightSaber_Fire();

        } else {
            // The punch uses the duration queued with this strike, which doUpdatePendingFire
            // placed in realDuraFactor.
            Muzzle_Melee mMuzzle = MuzzleInfos[nextActiveMuzzle] as Muzzle_Melee;
            if ( null != mMuzzle ) {
                mMuzzle.PlayPunch(realDuraFactor, ProjectileComp.ProjData);
            }
        }
    }

    /// <summary>
    /// Runs only if the first active muzzle is a Muzzle_Melee. DOKill(false) drops a running swing
    /// without finishing it. The 0.4 s sequence turns -35° about Y, moves to +0.5 on X, turns back
    /// and returns to -0.5.
    /// </summary>
    protected void doLightSaber_Swing() {
        int actMuzzle = MuzzleActives[0];
        Muzzle_Melee mMuzzle = MuzzleInfos[actMuzzle] as Muzzle_Melee;
        if ( null != mMuzzle ) {
            MuzzleLightSwing.DOKill(false);
            Sequence swingSequence = DOTween.Sequence();
            swingSequence.Append( MuzzleLightSwing.DOLocalRotate(Vector3.up * -35, 0.05f) );
            swingSequence.Append( MuzzleLightSwing.DOLocalMove(Vector3.right * 0.5f, 0.2f) );
            swingSequence.Append( MuzzleLightSwing.DOLocalRotate(Vector3.zero, 0.05f) );
            swingSequence.Append( MuzzleLightSwing.DOLocalMove(Vector3.left * 0.5f, 0.1f) );
        }
    }

    protected void doLightSaber_Fire() {
        int actMuzzle = nextActiveMuzzle;
        Vector3 startTrace = GetAimStartTrace(actMuzzle);
        Vector3 aimDir = GetAimRotate(actMuzzle, true);
        float breakOffset = GetAimOffset(startTrace);
        // Trace distance uses a fire factor of 0.5, and the projectile spawns that far along the
        // aim direction from the trace start, facing the aim direction.
        float aimTraceDist = ProjectileComp.CalcTraceDist(breakOffset, 0.5f);

        Quaternion startRotate = Quaternion.FromToRotation(Vector3.forward, aimDir.normalized);
        AProjectile spawnProjectile = ProjectileComp.SpawnProjectile(
            startTrace + aimDir.SafeNormal2D(0.001f) * aimTraceDist,
            startRotate
        );

        if (null != spawnProjectile)
        {
            ProjectileComp.ProcessProjectileFire(
                actMuzzle,
                spawnProjectile,
                aimDir,
                aimTraceDist,
                1,
                1,
                0
            );
        }

        doLightSaber_Swing();

        doPlayMuzzleEffect(actMuzzle);
    }

    /// <summary>
    /// Plays the hit sound and the crit or normal impact effect, then applies damage with the
    /// owning weapon's instigator as the source.
    /// </summary>
    public void ProcessHit(TProjectileData ProjData, AActor HitTarget, Vector3 HitLocation, Vector3 HitNormal, Vector3 HitDir) {
        ProjectileHelper.DOSFX_ImpactHited(
            SFX_Hited,
            HitLocation
        );
        ProjectileHelper.DOFX_ImpactHited(
            ProjData.HasCrit,
            FX_ImpactCrit,
            FX_ImpactHited,
            HitTarget,
            HitLocation,
            HitDir
        );

        ProjectileHelper.DOHurtDamage(
            ProjData,
            OwnerWeapon.Instigator,
            HitTarget,
            HitLocation,
            HitDir
        );
    }
}
