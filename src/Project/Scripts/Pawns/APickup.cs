/*
 * Base for collectible items. OnTriggerEnter passes an agent whose own collision collider touched
 * the pickup to GiveTo, which checks isValidTarget, asks the subclass's doGiveTo, and on success
 * raises OnNotify_Pickup and then removes the pickup with DestroyPickup. Removal hides the body,
 * and dropped pickups are also handed to FactoryDroppedPickup.DropDestroy. Respawn shows the
 * pickup again, and Awake marks pickups as undamageable, non-geometry and not projectile targets.
 */
using System;
using UnityEngine;


public abstract class APickup : AObject
{
    public delegate void ENotify_Pickup(AActor aActor, APickup aPickup);
    public event ENotify_Pickup OnNotify_Pickup;

    public int Type { get; protected set; }

    [SerializeField]
    protected GameObject BodyGO;
    [SerializeField]
    protected TweenScale BodyScale;

    protected bool bHidden;
    public bool HasHidden { get { return bHidden; } }

    [SerializeField]
    private float TimeOut = 1.0f;                                        //消失时间

    [SerializeField]
    protected bool isDroped = true;                                     //是否掉落
    protected APickup()
    {

    }

    public override void Awake()
    {
        base.Awake();

        bCanBeDamaged = false;												//能否被伤害
        IsWorldGeometry = false;											//世界静态场景
        IsProjectileTarget = false;											//是否是子弹击中目标
    }

    //================================================================================
    // 类：															方法：Respawn
    //================================================================================
    // 说明：														外界调用
    //		－刷新																
    //================================================================================
    public void Respawn()
    {
        doWaitActive();
    }

    public void SetHidden(bool isHide)
    {
        bHidden = isHide;
        if (null != BodyGO)
        {
            BodyGO.SetActive(!isHide);
        }
        if (null != BodyScale)
        {
            BodyScale.enabled = !isHide;
            // Rewinds the scale tween so it plays from the start the next time the body is shown.
            BodyScale.ResetToBeginning();
        }
    }

    //================================================================================
    // 类：															方法：DestroyPickup
    //================================================================================
    // 说明：														外界调用
    //		－隐藏																
    //================================================================================
    public void DestroyPickup()
    {
        doWaitOver();
    }

    protected virtual void doWaitOver()
    {
        SetHidden(true);
        // Pickups that were not dropped are only hidden and stay in place for a later Respawn.
        if (isDroped)
        {
            //关闭整个对象
            FactoryDroppedPickup.Instance.DropDestroy(this.gameObject);
        }
    }

    protected virtual void doWaitActive()
    {
        this.SetHidden(false);
    }



    //================================================================================
    // 类：															方法：GiveTo
    //================================================================================
    // 说明：														外界调用
    //		－道具被拾取															
    //================================================================================
    public void GiveTo(AActor aActor)
    {
        if (isValidTarget(aActor))
        {
            // When doGiveTo returns false, the pickup stays and no event is raised.
            if (doGiveTo(aActor))
            {
                if (OnNotify_Pickup != null)
                {
                    OnNotify_Pickup(aActor, this);
                }
                DestroyPickup();
            }
        }
    }

    public void OnTriggerEnter(Collider collider)
    {
        AAgent aAgent = collider.GetComponentInParent<AAgent>();
        // Hidden pickups ignore touches, and only the agent's own CollisionComp counts, so other
        // colliders under the agent do not pick up the item.
        if (!bHidden && null != aAgent && collider == aAgent.CollisionComp)
        {
            GiveTo(aAgent);
        }
    }

    protected virtual bool isValidTarget(AActor aActor)
    {
        // By default any living actor may collect the pickup.
        return (null != aActor && aActor.IsAlive);
    }

    protected abstract bool doGiveTo(AActor aActor);
}
