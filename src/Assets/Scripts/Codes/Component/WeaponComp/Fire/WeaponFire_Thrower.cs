/*
 * Throws projectiles in one of three ways chosen by ProjectileComp flags: a single super bomb,
 * trace missiles from fixed bomber muzzles, or one bomb per active muzzle. A press only checks
 * ammo. The throw happens in StopFire when the press was not cancelled: it fires one shot at once
 * and queues delayed follow-ups in PendingBombs, whose entries are recycled through PendingCaches.
 * UpdateComponent releases due follow-ups by swapping each one's stored spread and factors into
 * the shared realFireFactor, realDmgFactor and FireSpread fields for one FireAmmunition call. It
 * then counts down a timer that refills one ammo at a time while the weapon is idle.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponFire_Thrower : WeaponFireComponent
{
    protected WeaponProjectileComponent		ProjectileComp;
    protected WeaponModifierComponent		ModifierComp;

    /// <summary>
    /// Fire and damage factors passed to ProjectileComp by the doFire_ methods. They are reset to 1
    /// before each throw and replaced only while a queued shot fires.
    /// </summary>
    protected float realFireFactor = 1.0f;
    protected float realDmgFactor = 1.0f;

    /// <summary>
    /// Seconds until one ammo is refilled; 0 or less means the timer is stopped.
    /// </summary>
    protected float ReloadElapsedTime;

    ///////////////////////////////////////////////
    //
    //		Pending Fire
    protected class TPendingBomb
    {
        public float NextTime;
        public float RealFactor;
        public float RealSpreeds;
        public float RealDmgFactor = 1.0f;
    }
    protected List<TPendingBomb>		PendingBombs;
    protected ObjectPool<TPendingBomb>	PendingCaches;
    ///////////////////////////////////////////////////

    ///////////////////////////////////////////////
    //	adjusted emitting fly-vec when fire
    [SerializeField]
    protected Vector3	ThrowVec = Vector3.forward;

    [SerializeField]
    protected float		ThrowUp = 6.0f;

    /// <summary>
    /// Target for forward bomber missiles, set only by SetLandedPoint and reset to zero by
    /// StartFire and NotifyActivate.
    /// </summary>
    protected Vector3	LandedPoint = Vector3.zero;

    public override void InitializeComponent()
    {
        base.InitializeComponent();

        ProjectileComp = gameObject.GetComponent<WeaponProjectileComponent>();
        ModifierComp = gameObject.GetComponent<WeaponModifierComponent>();

        PendingBombs = new List<TPendingBomb>();
        PendingCaches = new ObjectPool<TPendingBomb>(ObjectPool<TPendingBomb>.PoolGrowPolicy.E_CanGrow_DoubleCapacity);

        realFireFactor = 1.0f;
        realDmgFactor = 1.0f;

        LandedPoint = Vector3.zero;
        ReloadElapsedTime = 0.0f;
    }

    /// <summary>
    /// The refill countdown runs only while it is positive, nothing is firing or queued, and the
    /// weapon is not reloading. When it expires it adds one ammo and restarts with AmmoReloadTime
    /// as long as AmmoUsedCount is still above 0.
    /// </summary>
    public override void UpdateComponent(float deltaTime)
    {
        doUpdatePendingFire();
        if (0.0f < ReloadElapsedTime && !IsFiring() && !OwnerWeapon.IsReloading)
        {
            ReloadElapsedTime -= deltaTime;
            if (0.0f >= ReloadElapsedTime)
            {
                int addNum = 1;
                OwnerWeapon.AmmosComp.AddAmmo(addNum);
                ReloadElapsedTime = 0.0f;

                if (0 < OwnerWeapon.AmmosComp.AmmoUsedCount)
                    ReloadElapsedTime = OwnerWeapon.AmmosComp.AmmoReloadTime;
            }
        }
    }

    public override void NotifyActivate()
    {
        base.NotifyActivate();

        LandedPoint = Vector3.zero;
        ReloadElapsedTime = 0.0f;
    }

    /// <summary>
    /// Queued follow-ups count as firing, which also pauses the refill countdown until they have
    /// all gone out.
    /// </summary>
    public override bool IsFiring()
    {
        return base.IsFiring() || PendingBombs.Count>0;
    }

    protected int getConsumeAmmo()
    {
        int consumeAmmo = 1;
        return consumeAmmo;
    }

    /// <summary>
    /// Without ammo for one shot, the base StartFire is skipped, so isPendingFire stays false and
    /// the later StopFire throws nothing.
    /// </summary>
    public override void StartFire()
    {
        //  check ammo is enough or not
        int consumeAmmo = getConsumeAmmo();
        if(OwnerWeapon.HasEnoughAmmo(consumeAmmo))
        {
            base.StartFire();

            //	realtime speeds and damages
            realFireFactor = 1.0f;
            realDmgFactor = 1.0f;

            LandedPoint = Vector3.zero;
        }
    }

    public override void StopFire(bool isCancel)
    {
        if (isPendingFire && !isCancel)
        {
            if (ProjectileComp.IsUse_TraceMissile)
            {
                //  realtime missile
                doThrowMissile();
            }
            else
            {
                //  realtime bomb
                doThrowBomb();
            }

            realFireFactor = 1.0f;
            realDmgFactor = 1.0f;
        }

        base.StopFire(isCancel);

        // Every stop, cancelled or not, starts the refill timer unless it is already running.
        if(0.0f>=ReloadElapsedTime) {
            ReloadElapsedTime = OwnerWeapon.AmmosComp.AmmoReloadTime;
        }
    }

    protected void doThrowBomb()
    {
        float realTime = Time.time;

        //	realtime speeds and damages
        realDmgFactor = 1.0f;
        realFireFactor = 1.0f;

        FireAmmunition();

        // A super bomb queues no follow-ups, and dynamite sets multipleNum to 0 even when
        // FireMultipleCount is positive.
        if (!ProjectileComp.IsUse_SuperBomb && 0 < FireMultipleCount)
        {
            int multipleNum = FireMultipleCount;

            //	dynamite not consume ammo actually
            if (ProjectileComp.IsUse_Dynamite)
                multipleNum = 0;

            float bombStepTime = 0.0f;
            //	spawn multiple bombs
            for (int i = 0; i < multipleNum; i++)
            {
                TPendingBomb newPending = PendingCaches.New();
                // bombStepTime grows by 0, 0.05, 0.1 and 0.15. With FireMultipleTime 0.1 and four
                // follow-ups, the delays are 0.1, 0.15, 0.15 and 0.1 seconds. Since only the head
                // of the list is checked, each entry also waits for all earlier entries.
                bombStepTime += i * 0.05f;
                newPending.NextTime = realTime + ((i + 1) * FireMultipleTime - bombStepTime);
                newPending.RealFactor = realFireFactor;
                // Follow-ups spread wider and hit weaker: spread rises by 0.3 per step, and the
                // damage factor runs 0.85, 0.65, 0.45 for i = 0, 1, 2.
                newPending.RealSpreeds = FireSpread + (i + 1) * 0.3f;
                //	multiple lower damage
                newPending.RealDmgFactor = 1.0f - (0.15f + i * 0.2f);

                PendingBombs.Add(newPending);
            }
        }
    }

    /// <summary>
    /// Uses the same queue as doThrowBomb, but without the super bomb and dynamite checks. Spread
    /// is forced to 1.0 for the immediate shot and serves as the base of the queued spreads (1.5,
    /// 2.0, ...); the configured FireSpread is restored at the end.
    /// </summary>
    protected void doThrowMissile()
    {
        float realTime = Time.time;

        //	realtime speeds and damages
        realDmgFactor = 1.0f;
        realFireFactor = 1.0f;
        int multipleNum = FireMultipleCount;
        float bombStepTime = 0.0f;

        float oldSpread = FireSpread;
        FireSpread = 1.0f;

        FireAmmunition();

        for (int i = 0; i < multipleNum; i++)
        {
            TPendingBomb newPending = PendingCaches.New();
            bombStepTime += i * 0.05f;
            newPending.NextTime = realTime + ((i + 1) * FireMultipleTime - bombStepTime);
            newPending.RealFactor = realFireFactor;
            newPending.RealSpreeds = FireSpread + (i + 1) * 0.5f;
            //	multiple lower damage
            newPending.RealDmgFactor = 1.0f - (0.15f + i * 0.2f);

            PendingBombs.Add(newPending);
        }

        FireSpread = oldSpread;
    }

    /// <summary>
    /// Fires every queued shot whose NextTime has passed, oldest entry first. For each, the shared
    /// spread and factors are swapped in so doFireAmmunition reads them, and the entry returns to
    /// the pool. All three fields are restored afterwards.
    /// </summary>
    protected void doUpdatePendingFire()
    {
        float oldRealDmgFac = realDmgFactor;
        float oldRealFireFac = realFireFactor;
        float oldSpreeds = FireSpread;

        float curTime = Time.time;
        while(null!=PendingBombs && 0<PendingBombs.Count && curTime>=PendingBombs[0].NextTime) {
            TPendingBomb pendingBomb = PendingBombs[0];

            realDmgFactor = pendingBomb.RealDmgFactor;
            realFireFactor = pendingBomb.RealFactor;
            FireSpread = pendingBomb.RealSpreeds;

            FireAmmunition();
            PendingCaches.Store(pendingBomb);
            PendingBombs.RemoveAt(0);
        }

        FireSpread = oldSpreeds;
        realFireFactor = oldRealFireFac;
        realDmgFactor = oldRealDmgFac;
    }

    //  fire a ammunition
    public override void doFireAmmunition()
    {
        // Queued follow-ups also come through here, so each is charged ammo and dispatched by the
        // same flags as the first shot. A super bomb costs one ammo, and its effect always plays
        // on muzzle 0.
        if (ProjectileComp.IsUse_SuperBomb)
        { //    超级炸弹
            int consumeAmmo = getConsumeAmmo();
            if (!OwnerWeapon.HasEnoughAmmo(consumeAmmo))
            {
                return;
            }
            doFire_SuperBomb(MuzzleActives.Count);
            OwnerWeapon.ConsumeAmmo(consumeAmmo);
            doPlayMuzzleEffect(0);
            return;
        }

        //    轰炸机
        if (ProjectileComp.IsUse_TraceMissile)
        {
            //	高爆,轰炸机支持多弹药类型叠加，消耗叠加
            int consumeAmmo = 1;
            //	高爆
            if (0 < ForwardNums && OwnerWeapon.HasEnoughAmmo(consumeAmmo))
            {   //  四发炸弹
                // The forward volley uses fixed muzzle 0 with ForwardNums as its muzzleFactor and
                // costs 1 ammo whatever ForwardNums is. The back and left/right volleys are
                // checked and charged independently, so any of them can fire while another lacks
                // ammo.
                doFire_TraceMissiles(0, ForwardNums);
                OwnerWeapon.ConsumeAmmo(consumeAmmo);
                doPlayMuzzleEffect(0);
            }

            //	置后
            consumeAmmo = BackNums;
            if(0 < BackNums && OwnerWeapon.HasEnoughAmmo(consumeAmmo)) {
                // The back volley uses fixed muzzle 5, costs BackNums ammo, and has muzzleFactor
                // 1. Indices 3 to 5 are used without wraparound, so MuzzleInfos must hold at least
                // six entries.
                doFire_TraceMissiles(5, 1.0f);
                OwnerWeapon.ConsumeAmmo(consumeAmmo);
                doPlayMuzzleEffect(5);
            }

            //	置左右
            consumeAmmo = LRNums * 2;
            if (0 < LRNums && OwnerWeapon.HasEnoughAmmo(consumeAmmo))
            {
                // The left and right missiles share a charge of LRNums*2 ammo and play no muzzle
                // effect.
                doFire_TraceMissiles(3, 1.0f);
                doFire_TraceMissiles(4, 1.0f);
                OwnerWeapon.ConsumeAmmo(consumeAmmo);
            }
            return;
        }

        //    炸弹投掷机
        for (int i=0; i<MuzzleActives.Count; i++)
        {   
            // One ammo per active muzzle, in list order. Running out stops the loop, so muzzles
            // earlier in the list have already fired.
            int consumeAmmo = getConsumeAmmo();
            if (!OwnerWeapon.HasEnoughAmmo(consumeAmmo))
            {
                return;
            }
            int muzzleIdx = MuzzleActives[i];
            doFire_Normal(muzzleIdx);
            OwnerWeapon.ConsumeAmmo(consumeAmmo);

            doPlayMuzzleEffect(muzzleIdx);
        }
    }

    //  belows for throw-bomb
    //////////////////////////////////////////////
    public Vector3 GetAdjustedRotate(int idx, Vector3 BaseAim)
    {
        // Adds the muzzle's world-space ThrowVec to BaseAim without normalising; doFire_SuperBomb
        // uses this to lean the aim along ThrowVec.
        Transform MuzzleTransform = GetMuzzleTransform(idx);
        if (null != MuzzleTransform)
        {
            Vector3 InitAim = MuzzleTransform.TransformDirection(ThrowVec);
            return (BaseAim + InitAim);
        }

        return BaseAim;
    }

    public void SetLandedPoint(Vector3 landPos)
    {
        LandedPoint = landPos;
    }

    protected void doFire_Normal(int muzzleID)
    {
        Vector3 BulletOrigin_s = GetAimStartTrace(muzzleID);
        Quaternion BulletDir_s = Quaternion.identity;
        AProjectile NewProj = ProjectileComp.SpawnProjectile(BulletOrigin_s, BulletDir_s);
		if (null != NewProj)
		{
			Vector3 Aim_s = GetAimRotate(idx: muzzleID, hasSpread: true);

			float offset = GetAimOffset(BulletOrigin_s);
			float traceDist = ProjectileComp.CalcTraceDist(offset, realFireFactor);

            //  响应投射物开火逻辑（追踪、引信、速率、伤害等等）
            ProjectileComp.ProcessProjectileFire(muzzleID, NewProj,
                Aim_s, traceDist, realFireFactor, realDmgFactor, 0.0f);

            if (null != NewProj.MoveComp && NewProj.BaseData.bShouldApplyGravity)
            {
                // Gravity projectiles get an upward launch of ThrowUp*realFireFactor, which is 6
                // with the defaults.
                float throwSpeed = ThrowUp * realFireFactor;
                NewProj.MoveComp.SetThrowUp(throwSpeed);
            }
        }
    }

    protected void doFire_SuperBomb(int muzzleCount)
    {
        // Needs at least one active muzzle and fires from the first one listed; muzzleCount only
        // affects damage.
        int muzzleID = MuzzleActives[0];
        Vector3 BulletOrigin_s = GetAimStartTrace(muzzleID);

        //  投射物朝向
        Quaternion BulletDir_s = Quaternion.identity;

        //  投射方向和落点随机偏移
        Vector3 Aim_s = GetAimRotate(idx: muzzleID, hasSpread: true);
        Aim_s = GetAdjustedRotate(muzzleID, Aim_s);

        // The spawn point starts 1.5 units along the unnormalised aim, then PointOnFloor_Pos moves
        // it using a 10-unit ray and a 0.4 probe radius scaled by GetRealScale. The range offset
        // is still measured from the muzzle origin.
        Vector3 stratLoc = BulletOrigin_s + Aim_s * 1.5f;

        //  修正起始投射发生的卡墙情况
        float rayRange = 10.0f;

        float probeRadius = 0.4f * ProjectileComp.GetRealScale(realFireFactor);
        CollisionUtility.PointOnFloor_Pos(stratLoc, probeRadius, rayRange, OwnerWeapon.TRACE_BULLET, ref stratLoc);

        AProjectile NewProj = ProjectileComp.SpawnProjectile(stratLoc, BulletDir_s);
        if (null != NewProj)
        {
            //  炸弹飞行距离
            float offset = GetAimOffset(BulletOrigin_s);
            // The damage factor ignores realDmgFactor and grows by 0.25 per extra active muzzle: 1
            // muzzle gives 1.0, 3 give 1.5.
            float traceDist = ProjectileComp.CalcTraceDist(offset, realFireFactor);

            //  响应投射物开火逻辑（追踪、引信、速率、伤害等等）
            ProjectileComp.ProcessProjectileFire(muzzleID, NewProj,
                Aim_s, traceDist, realFireFactor, (1.0f + (muzzleCount-1)*0.25f), 0.0f);

            Singleton<ProjectileManager>.Instance.PostNotifyAddTo(NewProj);
        }
    }

    protected void doFire_TraceMissiles(int muzzleID, float muzzleFactor)
    {
        Muzzle_Bomber bomberMuzzle = MuzzleInfos[muzzleID] as Muzzle_Bomber;
        
        Vector3 BulletOrigin_s = GetAimStartTrace(muzzleID) + Vector3.up * 0.5f;
        BulletOrigin_s = MathUtility.RandomSpreadPoint(BulletOrigin_s, FireSpread, 1.0f);

        //  投射物朝向
        Quaternion BulletDir_s = Quaternion.identity;

        AProjectile NewProj = ProjectileComp.SpawnProjectile(BulletOrigin_s, BulletDir_s);
        if (null != NewProj)
        {
            Vector3 Aim_s = GetAimRotate(idx: muzzleID, hasSpread: true);

            float offset = GetAimOffset(BulletOrigin_s);
            float traceDist = ProjectileComp.CalcTraceDist(offset, realFireFactor);

            // Forward bomber muzzles aim at a point scattered around LandedPoint, and the
            // horizontal distance to it becomes the range. A muzzle that is not a Muzzle_Bomber
            // skips this. Without a SetLandedPoint call since the last StartFire or activation,
            // the point lies around Vector3.zero.
            if (null != bomberMuzzle && bomberMuzzle.IsForward)
            {   //	高爆消息
                Vector3 spreadLanded = MathUtility.RandomSpreadPoint(LandedPoint, FireSpread, 1.5f);
                Aim_s = spreadLanded - BulletOrigin_s;
                traceDist = Aim_s.Size2D();
            }

            // A muzzleFactor of 4 gives dmgFactor 1+3*0.7 = 3.1 times realDmgFactor and mslScale
            // 0.9; a factor of 1 gives 1.0 and 0.
            float dmgFactor = realDmgFactor * (1.0f + (muzzleFactor-1.0f) * 0.7f);
            float mslScale = (muzzleFactor-1.0f)*0.3f;

            //  响应投射物开火逻辑（追踪、引信、速率、伤害）
            ProjectileComp.ProcessProjectileFire(muzzleID, NewProj,
                Aim_s.SafeNormal2D(), traceDist, realFireFactor, dmgFactor, mslScale);

            if (null != NewProj.MoveComp && NewProj.BaseData.bShouldApplyGravity)
            {
                // Missile launches are five times a normal throw: 30 with the default ThrowUp of 6
                // and factor 1.
                float throwSpeed = ThrowUp * realFireFactor * 5.0f;
                NewProj.MoveComp.SetThrowUp(throwSpeed);
            }
        }
    }

    /// <summary>
    /// Single-missile form of doFire_TraceMissiles: scaleFactor goes straight to ProjectileComp as
    /// the scale, and damage stays realDmgFactor.
    /// </summary>
    protected void doFire_TraceMissile(int muzzleID, float scaleFactor)
    {
        Muzzle_Bomber bomberMuzzle = MuzzleInfos[muzzleID] as Muzzle_Bomber;

        Vector3 BulletOrigin_s = GetAimStartTrace(muzzleID) + Vector3.up * 0.5f;
        BulletOrigin_s = MathUtility.RandomSpreadPoint(BulletOrigin_s, FireSpread, 1.0f);

        //  投射物朝向
        Quaternion BulletDir_s = Quaternion.identity;

        AProjectile NewProj = ProjectileComp.SpawnProjectile(BulletOrigin_s, BulletDir_s);
        if (null != NewProj)
        {
            Vector3 Aim_s = GetAimRotate(idx: muzzleID, hasSpread: true);

            float offset = GetAimOffset(BulletOrigin_s);
            float traceDist = ProjectileComp.CalcTraceDist(offset, realFireFactor);

            if (null != bomberMuzzle && bomberMuzzle.IsForward)
            {   //	高爆消息
                Vector3 spreadLanded = MathUtility.RandomSpreadPoint(LandedPoint, FireSpread, 1.5f);
                Aim_s = spreadLanded - BulletOrigin_s;
                traceDist = Aim_s.Size2D();
            }

            //  响应投射物开火逻辑（追踪、引信、速率、伤害）
            ProjectileComp.ProcessProjectileFire(muzzleID, NewProj,
                Aim_s.SafeNormal2D(), traceDist, realFireFactor, realDmgFactor, scaleFactor);

            if (null != NewProj.MoveComp && NewProj.BaseData.bShouldApplyGravity)
            {
                float throwSpeed = ThrowUp * realFireFactor * 5.0f;
                NewProj.MoveComp.SetThrowUp(throwSpeed);
            }
        }
    }
}
