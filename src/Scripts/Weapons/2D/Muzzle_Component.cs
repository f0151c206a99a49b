/*
 * Marks a fire point. Weapons read its world position through GetMuzzleLoc, and the activate and
 * deactivate calls show or hide the object. The sprite setters change the body only when BodySPR
 * is assigned.
 */
using UnityEngine;

/// <summary>
/// 枪口：发射点与朝向（本物体 forward），激活时显示
/// </summary>
public class Muzzle_Component : MonoBehaviour
{
	[SerializeField]
	protected SpriteRenderer BodySPR;

	public int MuzzleIndex { get; set; }
	public WeaponFireComponent FireComp { get; set; }
	public Transform RootComp { get { return transform; } }

	protected Vector3 OrigPos = Vector3.zero;
	protected Vector3 OrigScale = Vector3.one;

	//--------------------------------------------------------------------
	public virtual void Awake()
	{
		// Captures the pose set in the prefab; a subclass that overrides Awake must call base to
		// keep it.
		OrigPos = RootComp.localPosition;
		OrigScale = RootComp.localScale;
	}

	public virtual void NotifyActivate()
	{
		gameObject.SetActive(true);
	}

	public virtual void NotifyDeactivate()
	{
		gameObject.SetActive(false);
	}

	public virtual void UpdateMuzzle(float deltaTime)
	{
	}

	public virtual void PlayMuzzleEffect(Weapon aWeapon)
	{
	}

	public Vector3 GetMuzzleLoc()
	{
		return RootComp.position;
	}

	public void SetBody(Sprite SP)
	{
		if (null != BodySPR) { BodySPR.sprite = SP; }
	}

	public void SetColor(Color cr)
	{
		if (null != BodySPR) { BodySPR.color = cr; }
	}
}//Muzzle_Component
