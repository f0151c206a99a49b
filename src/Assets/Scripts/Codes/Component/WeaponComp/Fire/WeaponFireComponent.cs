/*
 * Manages a weapon's muzzles and turns their transforms into world-space fire origins and aim
 * directions, with optional random sideways spread. It also tracks which muzzles are active.
 * Subclasses supply doFireAmmunition, and FireAmmunition wraps it with the fire sound and a
 * fire-once callback. StartFire and StopFire toggle isPendingFire, which IsFiring reports, and
 * relay start and finish callbacks on OwnerWeapon. InitializeComponent must run first, because it
 * creates MuzzleActives and links each muzzle back to this component.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class WeaponFireComponent : WeaponComponent
{
    ///////////////////////////////////////////////
    //  fire settings
    public AudioClip      FireSound;
    public Muzzle_Component[] MuzzleInfos;
    /// <summary>
    /// Indices into MuzzleInfos of the active muzzles, created empty by InitializeComponent.
    /// ActiveMuzzle rejects duplicates and indices at or above MuzzleCount.
    /// </summary>
    public List<int>	  MuzzleActives;

    [HideInInspector]
	public int		ForwardNums = 0;
    [HideInInspector]
    public int		BackNums = 0;
    [HideInInspector]
    public int		LRNums = 0;
    [HideInInspector]
    public bool		NeedParent = false;

    public bool		NeedChargedTime = false;
    public bool		NeedCheckLOS = true;

    public float	MaxFireRange = 10.0f;
    public float	MinFireRange = 0.0f;
    public float	MaxFireInterval = 1.0f;

    /// <summary>
    /// Sideways offset last picked by GetAdjustedSpread, between -FireSpread/2 and +FireSpread/2.
    /// It keeps its old value whenever spread is skipped.
    /// </summary>
    public float    CurrentSpreed {
        get;
        protected set;
    }
    public float      FireSpread	= 0.0f;

    public int		FireMultipleCount = 1;
    public float	FireMultipleTime = 0.1f;

    //  some hit properties for AI use
    ////////////////////////////////////////////
    [HideInInspector]
    public int      HitType = 0;
	[HideInInspector]
    public int		HitAddit = 0;
	[HideInInspector]
    public float	HitDamage = 0.0f;
	[HideInInspector]
    public float	HitRadius = 0.0f;
	[HideInInspector]
    public float	HitMomentum = 0.0f;
	[HideInInspector]
    public float	HitDegression = 0.0f;
    ////////////////////////////////////////////

    //  for pending update during fire
    protected bool	isPendingFire;

    public int MuzzleCount
    {
        get {
            return MuzzleInfos.Length;
        }
    }

	/// <summary>
	/// Gives each muzzle its array index and a back-reference, then makes muzzle 0 the only active
	/// one. With an empty array nothing is activated, since ActiveMuzzle requires idx below
	/// MuzzleCount.
	/// </summary>
	public override void InitializeComponent()
    {
        base.InitializeComponent();

        MuzzleActives = new List<int>();
		for(int i=0; i<MuzzleInfos.Length; i++) {
            MuzzleInfos[i].MuzzleIndex = i;
            MuzzleInfos[i].FireComp = this;
		}

        ActiveMuzzle(0, true);
    }

    /// <summary>
    /// Resynchronises every muzzle with MuzzleActives, so muzzles not listed are explicitly
    /// switched off.
    /// </summary>
    public override void NotifyActivate()
    {
        base.NotifyActivate();

        for(int i=0; i<MuzzleCount; i++)
        {
            if(MuzzleActives.Contains(i))
            {
                MuzzleInfos[i].NotifyActivate();
            }
            else
            {
                MuzzleInfos[i].NotifyDeactivate();
            }
        }
    }

    /// <summary>
    /// Only listed muzzles are deactivated and the list itself is kept, so a later NotifyActivate
    /// brings the same set back.
    /// </summary>
    public override void NotifyPutdown()
    {
        doNotifyActiveMuzzles(false);

        base.NotifyPutdown();
    }

    protected void doNotifyActiveMuzzles(bool isActive)
    {
        for (int i = 0; i < MuzzleActives.Count; i++)
        {
            int muzzleIdx = MuzzleActives[i];
            if(isActive)
            {
                MuzzleInfos[muzzleIdx].NotifyActivate();
            }
            else
            {
                MuzzleInfos[muzzleIdx].NotifyDeactivate();
            }
        }
    }

    /// <summary>
    /// Does nothing for an index already listed or at or above MuzzleCount. Sorting keeps the list
    /// ascending, which is the order in which the thrower's normal fire walks the muzzles.
    /// </summary>
    public void ActiveMuzzle(int idx, bool needSort=true)
    {
        if (!MuzzleActives.Contains(idx) && idx<MuzzleCount)
        {
            MuzzleActives.Add(idx);

            if (needSort)
                MuzzleActives.Sort();

            MuzzleInfos[idx].NotifyActivate();
        }
    }

    public void DeactiveMuzzle(int idx, bool needSort=true)
    {
        if (MuzzleActives.Contains(idx) && idx < MuzzleCount)
        {
            MuzzleActives.Remove(idx);

            if (needSort)
                MuzzleActives.Sort();

            MuzzleInfos[idx].NotifyDeactivate();
        }
    }

    public void ClearActiveMuzzle()
    {
        MuzzleActives.Clear();
        for(int i=0; i<MuzzleCount; i++)
        {
            MuzzleInfos[i].NotifyDeactivate();
        }
    }

    public Transform GetMuzzleTransform(int idx)
    {
        if (null != MuzzleInfos && 0 < MuzzleInfos.Length)
        {
            // Wraps the index so that shot counts can cycle the muzzles: with 3 muzzles, idx 4
            // maps to muzzle 1.
            idx = idx % MuzzleInfos.Length;
            return MuzzleInfos[idx].RootComp;
        }

        return null;
    }

    public Vector3 GetMuzzleLoc(int idx)
    {
        if (null != MuzzleInfos && 0 < MuzzleInfos.Length)
        {
            idx = idx % MuzzleInfos.Length;
            return MuzzleInfos[idx].GetMuzzleLoc();
        }

        return Vector3.zero;
    }

    public Vector3 GetMuzzleRotate(int idx)
    {
        return Vector3.forward;
    }

    /// <summary>
    /// Treats aimRot as a muzzle-local offset: it and the local forward axis are both converted to
    /// world space and summed, so an aimRot of (0,0,0) gives the muzzle's plain forward. With no
    /// muzzle, aimRot is used unchanged.
    /// </summary>
    public Vector3 GetAdjustedAim(int idx, Vector3 aimRot, bool needSpread=true)
    {
        Transform MuzzleTransform = GetMuzzleTransform(idx);
        if (null != MuzzleTransform)
        {
            Vector3 InitAim = GetMuzzleRotate(idx);
            InitAim = MuzzleTransform.TransformDirection(InitAim);
            aimRot = InitAim + MuzzleTransform.TransformDirection(aimRot);
        }

        return (needSpread) ? GetAdjustedSpread(idx, aimRot).normalized
                            : aimRot.normalized;
    }

    /// <summary>
    /// The result is not normalised; callers normalise it. With FireSpread 2 and a random draw of
    /// 0.8, the offset is 0.3, CurrentSpreed becomes 0.6, and BaseAim gains 0.6 times the muzzle's
    /// world right vector.
    /// </summary>
    public Vector3 GetAdjustedSpread(int idx, Vector3 BaseAim)
    {
        if (0.0f < FireSpread)
        {
            Transform MuzzleTransform = GetMuzzleTransform(idx);
            if (null != MuzzleTransform)
            {
                Vector3 rightDir = MuzzleTransform.TransformDirection(Vector3.right);
                float offset = Random.Range(0.0f, 1.0f) - 0.5f;
                CurrentSpreed = offset * FireSpread;
                return BaseAim + rightDir * CurrentSpreed;
            }
        }

        return BaseAim;
    }

    /// <summary>
    /// Returns Vector3.zero when there are no muzzles, so GetAimEndTrace then returns the start
    /// point itself.
    /// </summary>
    public Vector3 GetAimRotate(int idx, bool hasSpread=true)
    {
        Transform MuzzleTransform = GetMuzzleTransform(idx);
        if (null!=MuzzleTransform)
        {
            Vector3 rotate = GetMuzzleRotate(idx);
            rotate = MuzzleTransform.TransformDirection(rotate);
            if (hasSpread)
            {
                rotate = GetAdjustedSpread(idx, rotate);
            }

            return rotate.normalized;
        }

        return Vector3.zero;
    }

    public Vector3 GetAimEndTrace(int idx, Vector3 StartFireLoc, float FireRange)
    {
        Vector3 Aim_s = GetAimRotate(idx, true /*bHasSpread*/);
        return StartFireLoc + Aim_s * FireRange;
    }

    public Vector3 GetAimStartTrace(int idx)
    {
        return GetMuzzleLoc(idx);
    }

    public float GetAimOffset(Vector3 StartTrace)
    {
        //	相对于角色哪里发生的投射物
        return (StartTrace - OwnerWeapon.Instigator.Location).Size2D();
    }

    protected float getCurrFireInterval()
    {
        return OwnerWeapon.FireInterval;
    }

    public virtual bool IsFiring()
    {
        return isPendingFire;
    }

    public virtual void StartFire()
    {
        isPendingFire = true;

        //  tell hudmanager is also fire to update ui
        if(null!=OwnerWeapon.OnNotify_FireStart)
        {
            OwnerWeapon.OnNotify_FireStart(OwnerWeapon, getCurrFireInterval());
        }
    }

    public virtual void StopFire(bool isCancel)
    {
        isPendingFire = false;

        if (null != OwnerWeapon.OnNotify_FireFinished)
        {
            OwnerWeapon.OnNotify_FireFinished(OwnerWeapon);
        }
    }

    /////////////////////////////////////////////////////
    public virtual void PendingFire()
    {

    }

    protected virtual void doNotify_FireOnce()
    {
        if(null!=OwnerWeapon.OnNotify_FireOnce)
        {
            OwnerWeapon.OnNotify_FireOnce(OwnerWeapon, -1);
        }
    }

    //  fire a ammunition
    public abstract void doFireAmmunition();

    /// <summary>
    /// Per shot, the subclass spawns first, then the sound plays at half volume if both the clip
    /// and the instigator exist, then the fire-once callback runs. The sound and callback run even
    /// if nothing was spawned.
    /// </summary>
    public void FireAmmunition()
    {
        doFireAmmunition();

        //  play sound
        if(null!=FireSound && null!=OwnerWeapon.Instigator) {
            OwnerWeapon.Instigator.PlayAudio(FireSound, 0.5f);
        }

        doNotify_FireOnce();
    }

    /// <summary>
    /// muzzleID indexes MuzzleInfos directly, without the wraparound used by GetMuzzleTransform.
    /// </summary>
    protected void doPlayMuzzleEffect(int muzzleID)
    {
        if (!OwnerWeapon.Instigator.IsInvisible)
        {   //	invisible cannot see effect
            MuzzleInfos[muzzleID].PlayMuzzleEffect(OwnerWeapon);
        }
    }
}
