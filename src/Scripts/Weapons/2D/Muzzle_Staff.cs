/*
 * Staff muzzle with no behaviour of its own beyond stopping this object's coroutines before the
 * base deactivation.
 */
using UnityEngine;
using DG.Tweening;

/// <summary>
/// 服务于魔法类
/// </summary>
public class Muzzle_Staff : Muzzle_Component
{
	public Muzzle_Staff()
	{
	}

    public override void NotifyActivate()
    {
        base.NotifyActivate();
    }

    public override void NotifyDeactivate()
    {
        StopAllCoroutines();

        base.NotifyDeactivate();
    }
}//Muzzle_Staff
