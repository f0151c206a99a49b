/*
 * Tracks what one robot has noticed about damageable actors and picks its target. Vision updates
 * record, per actor ID, whether the actor is in vision and whether a line of fire exists, along
 * with timestamps. Dead or missing actors are dropped before each batch update and each target
 * check. A locked target takes priority over the vision target, and the getters read the noticed
 * entry of whichever one is in effect. Initialize must run first, because it creates the
 * collections that every other member uses.
 */
using System.Collections.Generic;
using UnityEngine;

public class Robot_Analyzer
{
    /// <summary>
    /// The -1000 defaults make an entry's times and position read as long past and far away until
    /// the actor is first seen.
    /// </summary>
    public class NoticedTarget
    {
        public int SensedActor;
        public Vector3 LastSensedPosition;

        public float TimeLastSensed;
        public float TimeBecameVisible;
        public float TimeLastVisible;

        public bool WithinVision;
        public bool WithinShootable;

        public NoticedTarget()
        {
            SensedActor = -1;
            LastSensedPosition = Vector3.one * (-1000.0f);

            TimeLastSensed = -1000.0f;
            TimeBecameVisible = -1000.0f;
            TimeLastVisible = 0.0f;

            WithinVision = false;
            WithinShootable = false;
        }
    }

    public Dictionary<int, NoticedTarget> NoticedList;
    protected List<int> NoticedInvalids;

    protected AAgent visionTarget;
    protected AAgent lockedTarget;
    public float NoticedSpan = 5.0f;

    /// <summary>
    /// Returns the locked target if one is set, otherwise the vision target, so a lock overrides
    /// what vision picked.
    /// </summary>
    public AAgent LockedTarget
    {
        get
        {
            if (null != lockedTarget)
            {
                return lockedTarget;
            }
            return visionTarget;
        }
    }

    public bool IsTargetPresent
    {
        get { return (null != LockedTarget); }
    }

    public bool IsTargetWithinVision
    {
        get
        {
            if (null != LockedTarget)
            {
                // Reads the entry directly by actor ID, so the target needs an entry in
                // NoticedList; UpdateVision adds one for each damageable actor.
                return NoticedList[LockedTarget.ActorID].WithinVision;
            }
            return false;
        }
    }

    public bool IsTargetWithinShootable
    {
        get
        {
            if (null != LockedTarget)
            {
                return NoticedList[LockedTarget.ActorID].WithinShootable;
            }
            return false;
        }
    }

    public Vector3 TargetSensedPosition
    {
        get
        {
            if (null != LockedTarget)
            {
                return NoticedList[LockedTarget.ActorID].LastSensedPosition;
            }
            return Vector3.zero;
        }
    }

    public void Initialize()
    {
        visionTarget = null;
        lockedTarget = null;
        NoticedList = new Dictionary<int, NoticedTarget>();
        NoticedInvalids = new List<int>();
    }

    public void ClearVision()
    {
        visionTarget = null;
        lockedTarget = null;
        NoticedList.Clear();
        NoticedInvalids.Clear();
    }

    /// <summary>
    /// Only damageable actors are tracked. A visible actor gets a fresh time, position and
    /// shootable result, and TimeBecameVisible is stamped only on the update where shootable turns
    /// from false to true. An actor out of vision keeps its last position and times but loses both
    /// flags.
    /// </summary>
    public void UpdateVision(AAgent aOwner/*Instigator*/, AAgent aActor)
    {
        if (false == aOwner.IsDamageTarget(aActor))
        {
            return;
        }

        int aActorID = aActor.ActorID;
        if (false == NoticedList.ContainsKey(aActorID))
        {
            NoticedList.Add(aActorID, new NoticedTarget());
        }

        NoticedTarget aNoticed = NoticedList[aActorID];
        aNoticed.SensedActor = aActorID;

        if (aOwner.CheckVisionAimTarget(aActor, false))
        {
            aNoticed.WithinVision = true;
            aNoticed.TimeLastSensed = Time.time;
            aNoticed.LastSensedPosition = aActor.Location;

            bool wasShootable = aNoticed.WithinShootable;
            aNoticed.WithinShootable = doCanFireTarget(aOwner, aActor);
            aNoticed.TimeLastVisible = Time.time;

            if (aNoticed.WithinShootable && !wasShootable)
            {
                aNoticed.TimeBecameVisible = aNoticed.TimeLastVisible;
            }
        }
        else
        {
            aNoticed.WithinVision = false;
            aNoticed.WithinShootable = false;
        }
    }

    public void UpdateVision(AAgent aOwner, List<AActor> aAllNotices)
    {
        doCheckAndRemoveInvalidNoticed();
        // Dead or missing actors are purged once before each notice is refreshed.
        for (int i = aAllNotices.Count, ii = 0; ii < i; ++ii)
        {
            this.UpdateVision(aOwner, aAllNotices[ii] as AAgent);
        }
    }

    /// <summary>
    /// Locking a target also refreshes its vision entry at once, so the shootable properties
    /// reflect it; passing null clears the lock and falls back to the vision target.
    /// </summary>
    public void SetLockedTarget(AAgent aOwner, AAgent aAgent)
    {
        lockedTarget = aAgent;
        if (null != lockedTarget)
        {
            UpdateVision(aOwner, aAgent);
        }
    }

    /// <summary>
    /// Collection and removal are split because a dictionary cannot be modified while it is being
    /// enumerated.
    /// </summary>
    protected void doCheckAndRemoveInvalidNoticed()
    {
        doCheckAllInvalidNoticed();
        doRemoveAllInvalidNoticed();
    }

    protected void doCheckAllInvalidNoticed()
    {
        foreach (KeyValuePair<int, NoticedTarget> aEntity in NoticedList)
        {
            NoticedTarget aNoticed = aEntity.Value;
            AAgent aActor = Singleton<PawnManager>.Instance.FindActor(aNoticed.SensedActor) as AAgent;

            if ((null == aActor) ||
                (false == aActor.IsAlive))
            {
                NoticedInvalids.Add(aNoticed.SensedActor);

                // Clears the vision or locked target when it refers to the dropped actor, so
                // neither one points at a dead agent.
                if (null != visionTarget && 
                    visionTarget.ActorID == aNoticed.SensedActor)
                {
                    visionTarget = null;
                }

                if ((null != lockedTarget) && 
                    (lockedTarget.ActorID == aNoticed.SensedActor))
                {
                    lockedTarget = null;
                }
            }
        }
    }

    protected void doRemoveAllInvalidNoticed()
    {
        // Empties the pending list as it goes, so each purge starts from an empty list.
        while (0 < NoticedInvalids.Count)
        {
            int actorID = NoticedInvalids[0];
            NoticedList.Remove(actorID);

            NoticedInvalids.RemoveAt(0);
        }
    }

    public AAgent CheckVisionTarget(AAgent aOwner)
    {
        doCheckAndRemoveInvalidNoticed();

        visionTarget = CheckTarget(aOwner, false);

        return visionTarget;
    }

    public AAgent CheckLockedTarget(AAgent aOwner, bool isFovTarget)
    {
        doCheckAndRemoveInvalidNoticed();

        lockedTarget = CheckTarget(aOwner, isFovTarget);
        return lockedTarget;
    }

    /// <summary>
    /// Picks the nearest valid noticed actor within min(vision, 10) units. It skips dead,
    /// non-damageable, invincible, invisible and out-of-vision actors, plus those outside the field
    /// of view when asked. Shootable actors have vision minus minimum range taken off their
    /// distance, so they win over unshootable ones: with vision 8 and minimum range 1, a shootable
    /// actor at 9 scores 2 and beats an unshootable one at 3. Returns null when no actor scores
    /// below the cap, and ties keep the first actor found.
    /// </summary>
    public AAgent CheckTarget(AAgent aOwner, bool isFovTarget)
    {
        float minimumRange = (null != aOwner.CurrWeapon) ? aOwner.CurrWeapon.MinFireRange : 0.0f;
        float vision = aOwner.Vision;

        float currentRange = Mathf.Min(vision, 10.0f);
        float currentTime = Time.time;
        AAgent aCurrTarget = null;

        foreach (KeyValuePair<int, NoticedTarget> aEntity in NoticedList)
        {
            NoticedTarget aNoticed = aEntity.Value;
            AAgent aTarget = Singleton<PawnManager>.Instance.FindActor(aNoticed.SensedActor) as AAgent;

            if ((null == aTarget) ||
                (false == aTarget.IsAlive))
            {
                continue;
            }

            if (false == aOwner.IsDamageTarget(aTarget) ||
                (true == aTarget.IsInvincible) ||
                (true == aTarget.IsInvisible) ||
                (false == aNoticed.WithinVision) ||
                (isFovTarget && false == aOwner.CheckFOVAimTarget(aTarget)))
            {
                continue;
            }

            float distance = (aTarget.Location - aOwner.Location).Size2D();
            distance -= (aNoticed.WithinShootable) ? (vision - minimumRange) : 0.0f;

            if (distance < currentRange)
            {
                currentRange = distance;
                aCurrTarget = aTarget;
            }
        }

        return aCurrTarget;
    }

    /// <summary>
    /// Only weapons that need line of sight are ray-cast. The shot counts only if the ray hits
    /// something and IsParent links the hit transform to the target's, so another collider in the
    /// way blocks it. All other weapons pass.
    /// </summary>
    protected bool doCanFireTarget(AAgent aOwner, AAgent aActor)
    {
        if (aOwner.CurrWeapon.FireComp.NeedCheckLOS)
        {
            RaycastHit aHitInfo;
            if (!CollisionUtility.CheckLineOfSight(out aHitInfo, aOwner.Location, aActor.Location, (int)aOwner.CurrWeapon.TRACE_BULLET) ||
                (false == TransformExtensions.IsParent(aHitInfo.transform, aActor.transform)))
            {
                return false;
            }
        }
        
        return true;
    }
}
