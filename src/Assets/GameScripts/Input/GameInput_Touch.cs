/*
 * Turns touch joystick events into actions for the pawn of GameManager.GPlayer. Each handler takes
 * a mode: 0 marks a press, 1 a release that stops the action, and any other value carries a stick
 * vector applied on the ground plane (x to x, y to z). Rotation input also aims a projectile
 * landing marker when the weapon uses trace missiles or the player has long-range research. Every
 * handler returns early while input is disabled or no pawn exists.
 */
using UnityEngine;

public class GameInput_Touch : GameInput
{
    protected bool          IsTouchMove     = false;
    protected bool          IsTouchRotate   = false;
    protected bool          IsTouchFiring   = false;
    /// <summary>
    /// Last stick vector from rotation input, read by canWeaponFire.
    /// </summary>
    protected Vector2       DeltaRotate     = Vector2.zero;

	public override void InitInput()
	{
        IsTouchMove   = false;
        IsTouchRotate = false;
        IsTouchFiring = false;
        DeltaRotate   = Vector2.zero;
	}

    // 特定武器的持续射击
    protected bool isWeaponGun()
    {
        bool isGun = false;

        return isGun;
    }

    protected bool isWeaponSniper()
    {
        bool isSniper = false;

        AIPlayer aPlayer = GameManager.Instance.GPlayer;
        if (null != aPlayer && null != aPlayer.Pawn)
        {
            isSniper = aPlayer.ReasearchComp.HasSniper;
        }

        return isSniper;
    }

    protected bool isWeaponNeedLandedPoint()
    {
        AIPlayer aPlayer = GameManager.Instance.GPlayer;
        if(null != aPlayer && null != aPlayer.Pawn)
        {
            AAgent aPawn    = aPlayer.Pawn;
            Weapon aWeapon  = aPawn.CurrWeapon;
            return aWeapon.ProjectileComp.IsUse_TraceMissile || aPlayer.ReasearchComp.HasLongRange;
        }

        return false;
    }

    protected bool canWeaponFire()
    {
        bool bCanFire = false;
        AIPlayer aPlayer = GameManager.Instance.GPlayer;
        if (null != aPlayer && null != aPlayer.Pawn)
        {
            AAgent aPawn = aPlayer.Pawn;
            Weapon aWeapon = aPawn.CurrWeapon;

            // Melee and charge weapons pass at any stick position; others need the rotation stick
            // pushed to at least 0.8, so (0.6, 0.6) with magnitude about 0.85 passes and (0.5,
            // 0.5) with about 0.71 fails.
            bCanFire = aWeapon.IsMeleeWepaon? true : false;
            if(!bCanFire)
            {
                bCanFire = aWeapon.FireComp.NeedChargedTime? true : false;
                if (!bCanFire)
                {
                    bCanFire = DeltaRotate.magnitude >= 0.8f;
                }
            }
        }
        return bCanFire;
    }

    public override void InputFire(int fireMode)
    {
        if (!EnableInput) return;

		AIPlayer aPlayer = GameManager.Instance.GPlayer;
		if (null != aPlayer && null != aPlayer.Pawn)
		{
			ASoldier aPawn = aPlayer.Pawn as ASoldier;
            switch (fireMode)
            {
                case 0:
                    {
                        // A press while already firing is ignored, so repeated down events do not
                        // restart fire.
                        if (!aPawn.IsFiring)
                        {
                            if(!isWeaponGun())
                            {
                                aPawn.StartFire();
                                IsTouchFiring = true;
                            }

                            if (isWeaponSniper())
                            {
                                // The sniper effect set here is undone in the release case with
                                // AdjustHawkEye(0.0, 0.2).
                                aPlayer.AdjustHawkEye(2.0f, aPawn.FireInterval * 0.6f);
                            }
                        }
                    }
                    break;
                case 1:
                    {
                        // Release stops fire whether or not a press started it; any fireMode other
                        // than 0 or 1 does nothing.
                        aPawn.StopFire(false);
                        IsTouchFiring = false;
                        if (isWeaponSniper())
                        {
                            aPlayer.AdjustHawkEye(0.0f, 0.2f);
                        }
                    }
                    break;
            }
		}
    }

    public override void InputMove(Vector2 deltaMove, int moveMode)
    {
        if (!EnableInput) return;

		AIPlayer aPlayer = GameManager.Instance.GPlayer;
		if (null != aPlayer && null != aPlayer.Pawn)
		{
			AAgent aPawn = aPlayer.Pawn;

            // A press only records the touch; the pawn moves on later events.
            if (moveMode == 0/*BATTLE_INPUT_MODE.DOWN*/)
            {
                IsTouchMove = true;
                return;
            }

            if (moveMode == 1/*BATTLE_INPUT_MODE.UP*/)
            {
                IsTouchMove = false;
                aPawn.StopMovement();
                return;
            }

            Vector3 worldTouchPos = new Vector3(deltaMove.x, 0.0f, deltaMove.y);
            aPawn.MoveTowards(worldTouchPos);
		}
    }

    public override void InputRotation(Vector2 deltaRotate, int rotMode)
    {
        if (!EnableInput) return;

		AIPlayer aPlayer = GameManager.Instance.GPlayer;
		if (null != aPlayer && null != aPlayer.Pawn)
		{
            // Normal rotation always runs; the landing marker is added on top only for weapons
            // that isWeaponNeedLandedPoint accepts.
            doInputRot_Normal(aPlayer.Pawn, deltaRotate, rotMode);

            if (isWeaponNeedLandedPoint())
            {
                doInputRot_LandedPoint(aPlayer.Pawn, deltaRotate, rotMode);
            }
		}
    }

    protected void doInputRot_Normal(AAgent aPawn, Vector2 deltaRotate, int rotMode)
    {
        // DeltaRotate is stored before the mode check, so press and release events also overwrite
        // it.
        DeltaRotate = deltaRotate;
        if (rotMode == 0/*BATTLE_INPUT_MODE.DOWN*/)
        {
            IsTouchRotate = true;
            return;
        }

        if(rotMode == 1/*BATTLE_INPUT_MODE.UP*/)
        {
            IsTouchRotate = false;
            aPawn.StopRotate();
            return;
        }

        Vector3 worldTouchPos = new Vector3(deltaRotate.x, 0.0f, deltaRotate.y);
        aPawn.RotateTowards(worldTouchPos, false);
    }

    protected void doInputRot_LandedPoint(AAgent aPawn, Vector2 deltaRotate, int rotMode)
    {
        ASoldier aSoldier = aPawn as ASoldier;
        Weapon aWeapon = aPawn.CurrWeapon;
        float dMinFireRng = aPawn.MinFireRange;
        float dMaxFireRng = aPawn.FireRange;

        // Trace missiles show the marker with force scale 0.7, and other weapons use 1.0.
        float dForceScale = 1.0f;
        if (aWeapon.ProjectileComp.IsUse_TraceMissile)
            dForceScale = 0.7f;

        if (rotMode == 0/*BATTLE_INPUT_MODE.DOWN*/)
        {
            aSoldier.ShowProjectileLandedPoint(true, dForceScale);
            return;
        }

        if (rotMode == 1/*BATTLE_INPUT_MODE.UP*/)
        {
            aSoldier.ShowProjectileLandedPoint(false, 0.0f);
            return;
        }

        // 投掷点的定点
        Vector3 worldTouchPos = new Vector3(deltaRotate.x, 0.0f, deltaRotate.y);
        float dForceVel = deltaRotate.magnitude;
        // Stick length picks the distance between MinFireRange and FireRange; Mathf.Lerp clamps
        // it, so with a range of 2 to 10 a length of 0.5 gives 6, and any length of 1 or more
        // gives 10.
        float dPointDist = Mathf.Lerp(dMinFireRng, dMaxFireRng, dForceVel);
        // Tiny stick offsets leave the previous marker in place instead of normalising a near-zero
        // vector.
        if (!worldTouchPos.IsZero() && 0.01f < worldTouchPos.SizeSquared2D())
        {
            aSoldier.SetProjectileLandedPoint(aSoldier.Location + worldTouchPos.SafeNormal2D(0.001f) * dPointDist);
        }
    }

    /// <summary>
    /// Runs on both enable and disable: it stops the pawn's movement and rotation and clears the
    /// move and rotate flags, but not IsTouchFiring.
    /// </summary>
    protected override void doSetInputEnable(bool isEnable)
    {
        AIPlayer aPlayer = GameManager.Instance.GPlayer;
        if (null != aPlayer && null != aPlayer.Pawn)
        {
            AAgent aPawn = aPlayer.Pawn;
            IsTouchMove     = false;
            IsTouchRotate   = false;
            aPawn.StopMovement();
            aPawn.StopRotate();
        }
    }
}
