/*
 * Base for components bound to an AController. AttachTo stores the controller and sets HasAttach,
 * DeattachFrom clears both, and subclasses supply Initialize.
 */
using UnityEngine;

public abstract class ControllerComponent : MonoBehaviour
{
    public bool             HasAttach
    {
        get; private set;
    }

    public AController      Controller
    {
        get; private set;
    }

    public virtual void     AttachTo( AController aCtrl )
    {
        Controller          = aCtrl;
        HasAttach           = true;
    }

    public virtual void     DeattachFrom()
    {
        Controller          = null;
        HasAttach           = false;
    }

    public abstract void    Initialize();
};
