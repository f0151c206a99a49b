/*
 * Apply hurts the actors around the explosion once, within the larger of BlastRadius and the
 * data's ExplodeRadius. An owner that is no longer a valid target is passed as a null causer, but
 * OwnerID and TeamID still filter self and team.
 */
using UnityEngine;

/// <summary>
/// 爆炸效果：Apply 时对半径内的角色造成一次伤害（ProjectileHelper.DOHurtArea）
/// </summary>
public class AExplosion_Blast : AExplosion
{
    [SerializeField]
    protected float BlastRadius = 1.0f;

    public override void Apply(TProjectileData baseData)
    {
        AActor DmgCauser = PawnManager.Instance.FindActor(OwnerID);
        if (null != DmgCauser && !DmgCauser.IsValidTarget())
        {
            DmgCauser = null;
        }

        float fRadius = Mathf.Max(BlastRadius, baseData.ExplodeRadius);
        ProjectileHelper.DOHurtArea(baseData, DmgCauser, OwnerID, TeamID, transform.position, fRadius);
    }
}
