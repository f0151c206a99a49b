/*
 * Polls the keyboard each frame and, when a number key is released, applies a debug shortcut to
 * the game manager's player: 1 toggles the soldier pawn's invincibility, 2 and 3 call ChangeLevels
 * with 1 and 5, and 5 adds 2000 score. The checks are chained with else-if, so at most one
 * shortcut fires per frame.
 */
using UnityEngine;

public class CheatManager : MonoSingleton<CheatManager>
{
	public void Update()
	{
		if (Input.GetKeyUp(KeyCode.Alpha1))
		{
			ASoldier asoldier = MonoSingleton<GameManager>.Instance.GPlayer.Pawn as ASoldier;
			if (null != asoldier)
			{
				asoldier.IsInvincible = !asoldier.IsInvincible;
				if (asoldier.IsInvincible)
				{
					// The buff is added only when none is present, so toggling invincibility on
					// again does not stack buffs.
					BuffComp_Invincible buff_Invincible = asoldier.BuffsComp.GetBuff_Invincible();
					if (null == buff_Invincible)
					{
						buff_Invincible = asoldier.BuffsComp.AddBuff_Invincibled();
						buff_Invincible.AttachTo(asoldier.BuffsComp);
						buff_Invincible.ModifyDuration(99999f);
					}
				}
			}
		}
		else if (Input.GetKeyUp(KeyCode.Alpha2))
		{
			MonoSingleton<GameManager>.Instance.GPlayer.ChangeLevels(1, true);
		}
		else if (Input.GetKeyUp(KeyCode.Alpha3))
		{
			MonoSingleton<GameManager>.Instance.GPlayer.ChangeLevels(5, true);
		}
		else if (Input.GetKeyUp(KeyCode.Alpha5))
		{
			ScoreComponent scoreComp = MonoSingleton<GameManager>.Instance.GPlayer.ScoreComp;
			scoreComp.AddScore(2000);
		}
	}
}
