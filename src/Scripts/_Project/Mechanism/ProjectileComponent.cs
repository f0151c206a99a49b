/*
 * Base for projectile components: the initialize, reset and update hooks are empty virtuals, and
 * AttachTo and DeattachFrom set or clear Owner and keep HasAttach matching it.
 */
using UnityEngine;

public class ProjectileComponent : MonoBehaviour
{
    public AProjectile Owner { get; protected set; }
    public bool HasAttach { get; protected set; }

    public virtual void InitializeComponent()
    { }
    public virtual void ResetComponent()
    { }
    public virtual void UpdateComponent(float deltaTime)
    { }
    public virtual void AttachTo(AProjectile aProjectile)
    {
        Owner = aProjectile;
        HasAttach = true;
    }
    public virtual void DeattachFrom()
    {
        Owner = null;
        HasAttach = false;
    }
}
