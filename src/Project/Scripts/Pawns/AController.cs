/*
 * Base controller that caches its transform and takes a ControllID in Awake from a static counter
 * shared by all controllers (1, 2, 3 in Awake order). It starts with AI paused, and Respawn and
 * Despawned switch IsPauseAI off and on.
 */
using UnityEngine;

public class AController : MonoEnhance
{
    protected static int GUID = 1;
    protected Transform cachedTrans;
    [SerializeField]
    protected bool isLocalControl;
    public bool IsLocalControll { get { return isLocalControl; } }
    public int ControllID { get; set; }
    public bool IsPauseAI { get; set; }

    public Vector3 Location
    {
        // The getter falls back to transform before Awake, but the setter needs cachedTrans, so it
        // only works after Awake.
        get { return null != cachedTrans ? cachedTrans.position : this.transform.position; }
        set { this.cachedTrans.position = value; }
    }
    public Quaternion Rotation { get { return cachedTrans.rotation; } }

    public virtual void Awake()
    {
        cachedTrans = this.transform;
        IsPauseAI = true;
        ControllID = GUID++;

    }

    public virtual void Respawn()
    {
        IsPauseAI = false;
    }

    public virtual void Despawned()
    {
        IsPauseAI = true;
    }

}
