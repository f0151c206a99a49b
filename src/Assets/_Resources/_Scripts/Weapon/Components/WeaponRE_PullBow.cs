/*
 * Exposes a serialized offset vector, read-only, through PullBow_Vec.
 */
using UnityEngine;

/// <summary>
/// 拉弓：开火时加到箭矢瞄准方向上的偏移（枪口本地坐标）
/// </summary>
public class WeaponRE_PullBow : WeaponComponent
{
	[SerializeField]
	protected Vector3				PullVec			= Vector3.zero;

	public Vector3					PullBow_Vec		{ get { return PullVec; } }
}
