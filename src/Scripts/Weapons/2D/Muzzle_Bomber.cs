/*
 * Adds to Muzzle_Component only a serialized forward flag, read through IsForward.
 */
using UnityEngine;

/// <summary>
/// 服务于轰炸机（追踪飞弹），前向枪口飞向落点
/// </summary>
public class Muzzle_Bomber : Muzzle_Component
{
	[SerializeField]
	protected bool bForward = false;

	public bool IsForward { get { return bForward; } }
}//Muzzle_Bomber
