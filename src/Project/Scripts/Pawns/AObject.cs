/*
 * Base for placed world objects. Awake caches the transform as RootComp, looks up an AudioSource
 * and a Collider when none is assigned, and records the starting lossy scale and collider bounds.
 * Location, Rotation and the direction properties read RootComp, so they need Awake to have run
 * first. GetCollisionExtents rescales the stored bounds whenever the scale has changed since the
 * last call, and GetCollisionCylinder builds on it.
 */
using UnityEngine;


public abstract class AObject : MonoEnhance
{
    public bool bCanBeDamaged;										//能否被伤害
    public bool IsWorldGeometry;									//世界静态场景
    public bool IsProjectileTarget;									//是否是子弹击中目标

    protected Transform RootComp;									//当前Root组件
    public Collider CollisionComp;									//当前碰撞组件
    public AudioSource AudioSourceComp { get; protected set; }

    public Vector3 Location
    {
        get { return RootComp.position; }
        set { RootComp.position = value; }
    }															//当前定位
    public Quaternion Rotation { get { return RootComp.rotation; } }					    //当前旋转
    public Vector3 SideForward { get { return RootComp.forward; } }					    //当前朝向
    public Vector3 SideRight { get { return RootComp.right; } }	                    //旁边方向

    protected Bounds OrigBound = new Bounds();				//	原始边界
    protected Vector3 OrigScale = Vector3.one;              //	原始比例

    protected AObject()
    {

    }

    public virtual void Awake()
    {
        RootComp = this.transform;

        if (null == AudioSourceComp)
        {
            AudioSourceComp = GetComponent<AudioSource>();
        }

        if (null == CollisionComp)
        {
            CollisionComp = GetComponent<Collider>();
        }

        OrigScale = RootComp.lossyScale;
        if (null != CollisionComp)
        {
            OrigBound = CollisionComp.bounds;
        }
    }

    //播放音频
    public void PlayAudio(AudioClip clip, float volumeScale, bool isLoop = false)
    {
        // Volume and pitch are each randomised between 80% and 100%; without an AudioSource the
        // clip plays once at the location, with no loop or pitch change.
        volumeScale *= Random.Range(0.8f, 1.0f);
        if (null != AudioSourceComp)
        {
            AudioSourceComp.clip = clip;
            AudioSourceComp.pitch = Random.Range(0.8f, 1.0f);
            AudioSourceComp.loop = isLoop;
            AudioSourceComp.volume = volumeScale;
            AudioSourceComp.Play();
        }
        else
        {
            AudioSource.PlayClipAtPoint(clip, this.Location, volumeScale);
        }
    }

    public Vector3 GetCollisionCenter()
    {
        return (CollisionComp != null) ? CollisionComp.bounds.center : this.Location;
    }

    public Vector3 GetCollisionExtents()
    {
        if (CollisionComp != null)
        {
            // With original extents (1,2,1) at scale 1 and the scale now 2, the result is (2,4,2);
            // the stored bounds and scale are updated so the next call does not scale again.
            Vector3 vecExtents = OrigBound.extents;
            if (OrigScale != RootComp.lossyScale)
            {
                Vector3 scale = RootComp.lossyScale;
                Vector3 deltaScale = new Vector3(scale.x / OrigScale.x, scale.y / OrigScale.y, scale.z / OrigScale.z);
                vecExtents.Scale(deltaScale);
                OrigBound.extents = vecExtents;
                OrigScale = RootComp.lossyScale;
            }
            return vecExtents;
        }
        return Vector3.zero;
    }

    public void GetCollisionCylinder(out float CollisionRadius, out float CollisionHalfHeight)
    {
        Vector3 vecExtents = GetCollisionExtents();
        // Radius is taken from the x extent and half-height from the y extent; both are 0 without
        // a collider.
        CollisionRadius = vecExtents.x;
        CollisionHalfHeight = vecExtents.y;
    }
}
