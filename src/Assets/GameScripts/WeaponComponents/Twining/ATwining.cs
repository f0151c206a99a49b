/*
 * Base for actors that orbit an owner. A shared circle of PATH_LENGTH points is built once,
 * SetInitialPath rotates and scales it for each instance, and DOTween moves the root along it as a
 * looping closed path. PossessedBy must run before SetInitialPath, because the path height comes
 * from OrigPos. Subclasses add their behaviour in doUpdateComponent, which UpdateComponent calls.
 */
using UnityEngine;
using DG.Tweening;

public abstract class ATwining : AActor
{
    public static int MAX_TWINING = 3;
    protected static int PATH_LENGTH = 15;

    /// <summary>
    /// Shared by all instances and built on first use in buildRotPath.
    /// </summary>
    protected static Vector3[] ROT_PATHS;
    protected Vector3[] rotCenterPaths;

    protected bool hasActive;
    protected AAgent Owner;

    public int ObjectID = -1;
    [SerializeField]
    protected float RotDuras = 5;
    [SerializeField]
    protected float RotRadius = 1;
    protected Vector3 OrigPos = Vector3.zero;    

    public override void Awake()
    {
        base.Awake();

        buildRotPath();
    }

    /// <summary>
    /// Scales the loop time by the owner's research TwinSpeed when that is positive. For example, 5
    /// seconds with TwinSpeed 0.8 gives 4 seconds.
    /// </summary>
    protected float getCurrDuras()
    {
        float durationTime = RotDuras;
        ASoldier aSoldier = Owner as ASoldier;
        if (null != aSoldier && 0.0f < aSoldier.ReasearchComp.TwinSpeed)
        {
            durationTime *= aSoldier.ReasearchComp.TwinSpeed;
        }

        return durationTime;
    }

    public virtual void PossessedBy(Vector3 initPos, AAgent aOwner)
    {
        Owner = aOwner;
        OrigPos = initPos;
        hasActive = false;

        RootComp.SetParent(Owner.transform);
    }

    public virtual void UnPossessed()
    {
        RootComp.SetParent(null);
        hasActive = false;
        Owner = null;
    }

    public virtual void ModifyScale(float fScale) { }
    public virtual void ModifyDamage(float dmgFactor) { }

    protected static void buildRotPath()
    {
        if (null == ROT_PATHS)
        {
            ROT_PATHS = new Vector3[PATH_LENGTH];
            for (int i = 0; i < PATH_LENGTH; i++)
            {
                ROT_PATHS[i] = MathUtility.GetCircleSpreadPoint(i, PATH_LENGTH, PATH_LENGTH, 0.4f);
            }
        }
    }

    public void UpdateComponent(float deltaTime)
    {
        doUpdateComponent(deltaTime);
    }

    protected abstract void doUpdateComponent(float deltaTime);

    /// <summary>
    /// Offsets the start so twins spread out. For example, 15 points with maxNums 3 give offsets 0,
    /// 5 and 10, so index 1 starts at point 5. With maxNums 4, integer division gives 0, 3, 6 and
    /// 9, leaving uneven gaps, and maxNums 0 throws.
    /// </summary>
    public void SetInitialPath(int index, int maxNums)
    {
        int Count = PATH_LENGTH;
        int Offset = Count / maxNums * index;

        rotCenterPaths = new Vector3[PATH_LENGTH];
        for (int i = 0; i < Count; i++)
        {
            int inxRot = (Offset + i) % Count;
            rotCenterPaths[i] = ROT_PATHS[inxRot] * RotRadius;
            rotCenterPaths[i].y = OrigPos.y;
        }

        doSetMove_CenterPath();
    }

    public static Vector3 GetTwinPos(int index, int maxTwins)
    {
        buildRotPath();
        int Count = PATH_LENGTH;
        int Offset = Count / maxTwins * index;

        return ROT_PATHS[Offset];
    }

    /// <summary>
    /// Kills running tweens first, moves to the first path point in 0.3 seconds, then loops the
    /// closed CatmullRom path forever. The loop duration is read when that first move finishes.
    /// </summary>
    protected void doSetMove_CenterPath()
    {
        DOTween.Kill(RootComp);
        RootComp.DOLocalMove(rotCenterPaths[0], 0.3f).OnComplete(() =>
            {
                RootComp.
                    DOLocalPath(rotCenterPaths, getCurrDuras(), 
                    PathType.CatmullRom, PathMode.Full3D, 10, null).SetOptions(true).SetEase(Ease.Linear).SetLoops(-1);
            });
    }

    /// <summary>
    /// Returns the index of the nearest path point by squared distance, keeping the earliest index
    /// on ties.
    /// </summary>
    protected int getPosInCenterPath(Vector3 aPos)
    {
        float minDis = float.MaxValue;
        int retInx = 0;

        for (int i = 0; i < PATH_LENGTH; i++)
        {
            float fDis = (rotCenterPaths[i] - aPos).sqrMagnitude;
            if (minDis > fDis)
            {
                minDis = fDis;
                retInx = i;
            }
        }

        return retInx;
    }
}
