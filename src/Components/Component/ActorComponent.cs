/*
 * Base for components owned by an AActor. AttachTo records the actor as Instigator and sets
 * HasAttach, DeattachFrom clears both.
 */
using UnityEngine;

public abstract class ActorComponent : MonoBehaviour
{
    public bool             HasAttach
    {
        get; private set;
    }

    public AActor           Instigator
    {
        get; private set;
    }

    public virtual void     AttachTo( AActor aActor )
    {
        Instigator          = aActor;
        HasAttach           = true;
    }

    public virtual void     DeattachFrom()
    {
        Instigator          = null;
        HasAttach           = false;
    }
};
