/*
 * Activates a thrown-weapon attack that fires one shot and then closes in on the target when the
 * current projectile is a super bomb, or dodges otherwise.
 */
using UnityEngine;

public class AIGoal_AttackUseThrows : AIGoal_AttackTarget
{
    protected float Time_FireTaken;

    public AIGoal_AttackUseThrows(AIPlayer aPlayer)
        : base(aPlayer, 17)
    {
        Time_FireTaken = 0.0f;
    }

    public override void Activate()
    {
        eStatus = E_STATE.Active;

        AIRobot aRobot = Instigator as AIRobot;
        AAgent aPawn = Instigator.Pawn;
        // The super-bomb test reads the current weapon's projectile prefab as an int; when the
        // pawn is null the else branch is taken.
        if ((null != aPawn) &&
            ProjectileHelper.IsSuperBomb((int)aPawn.CurrWeapon.ProjectileComp.ProjData.PrefabBullet))
        {
            doTactics_SingleShot(aRobot, aPawn);
            doTactics_Arrive(aRobot, aPawn, -1.0f, 0.0f);
        }
        else
        {
            doTactics_SingleShot(aRobot, aPawn);
            doTactics_Dodge(aRobot, aPawn);
        }
    }
}
