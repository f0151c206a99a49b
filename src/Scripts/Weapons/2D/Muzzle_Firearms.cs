/*
 * Plays the visual feedback of a gun shot: a timed muzzle flash sprite, an optional recoil kick of
 * the root transform that eases back over later updates, and an ejected shell casing with a random
 * push. PlayMuzzleEffect triggers the recoil and the fire effects, each behind its own enable
 * flag. Update hides the flash once its deadline passes, and UpdateMuzzle drives the recoil
 * return. Activation and deactivation hide the flash sprite.
 */
using UnityEngine;

/// <summary>
/// 服务于枪类
/// </summary>
public class Muzzle_Firearms : Muzzle_Component
{
	public Muzzle_Firearms()
	{
	}

	protected bool FlashHide = true;
	[SerializeField]
	protected SpriteRenderer FlashSPR;
    [SerializeField]
    protected float[] FlashScales;
    protected int FlashCount;
    /// <summary>
    /// Holds an absolute Time.time deadline set by PlayMuzzleFlashEffect, not an elapsed time.
    /// </summary>
    protected float FlashElapsed;
    [SerializeField]
    protected float FlashDuration = 0.3f;
    [SerializeField]
    protected bool EnableMuzzleFlash = true;

	[SerializeField]
	protected Transform ShellOuter;
	[SerializeField]
	protected GameObject ShellPrefabs;
	[SerializeField]
	protected bool EnableRejectShell = true;
	[SerializeField]
	protected float ShellLifeTime = 5.0f;
	[SerializeField]
	protected float ShellOutForce = 300.0f;

	[SerializeField]
	protected bool NeedAdjustRecoil = false;
	[SerializeField]
	protected Vector3 RecoilOffset = Vector3.zero;
	[SerializeField]
	protected float RecoilDuration = 1.0f;
    /// <summary>
    /// Set by each kick and cleared only when the root is exactly back at OrigPos, which stops
    /// further recovery calls.
    /// </summary>
    protected bool hasRecoil = false;

	//--------------------------------------------------------------------
	public override void Awake()
	{
		base.Awake();

		FlashHide = true;
        FlashCount = 0;
        FlashElapsed = 0.0f;
	}

    public override void NotifyActivate()
	{
		base.NotifyActivate();

		FlashHide = true;
        FlashCount = 0;
        FlashElapsed = 0.0f;

		if(null != FlashSPR)
		{
			FlashSPR.gameObject.SetActive(false);
		}
	}

    public override void NotifyDeactivate()
    {
        StopAllCoroutines();
        if (null != FlashSPR)
        {
            FlashSPR.gameObject.SetActive(false);
        }
        base.NotifyDeactivate();
    }

	public void Update()
	{
		if(!FlashHide)
		{
			doUpdateFlashEffect();
		}
	}

	public override void UpdateMuzzle( float deltaTime )
	{
		base.UpdateMuzzle(deltaTime);

		// 恢复后坐力位置
		if(NeedAdjustRecoil && hasRecoil)
		{
			doWeaponRecoveryRecoil();
		}
	}

    //--------------------------------------------------------------------
    public override void PlayMuzzleEffect(Weapon aWeapon)
    {
        base.PlayMuzzleEffect(aWeapon);
        Notify_ApplyWeaponRecoil(aWeapon);
        Notify_PlayFireEffects(aWeapon);
    }

    public void Notify_ApplyWeaponRecoil(Weapon aWeapon)
    {
		if(NeedAdjustRecoil)
		{
			doWeaponApplyRecoil();
		}
    }

    protected void doWeaponApplyRecoil()
    {
        // The offset is applied along the root's own axes, and it stacks if another shot lands
        // before recovery finishes.
        this.RootComp.Translate(RecoilOffset, Space.Self);
        hasRecoil = true;
    }

    protected void doWeaponRecoveryRecoil()
    {
        // Moves the root toward OrigPos each frame with RecoilDuration * Time.deltaTime as the
        // interpolation factor. For example, 1.0 at 60 fps gives about 0.017 per frame, so a
        // larger RecoilDuration returns faster.
        RootComp.localPosition = Interpolation.Hermite(RootComp.localPosition, OrigPos, RecoilDuration * Time.deltaTime);
        hasRecoil = (RootComp.localPosition != OrigPos);
    }

    public void Notify_PlayFireEffects(Weapon aWeapon)
    {
		if(EnableMuzzleFlash)
        {
			PlayMuzzleFlashEffect(FlashDuration);
		}

		if(EnableRejectShell)
		{
			PlayRejectShell();
		}
    }

    protected void doUpdateFlashEffect()
	{
		if(!FlashHide && Time.time >= FlashElapsed)
		{
			FlashHide = true;
			FlashElapsed = 0.0f;
			doShowFlashEffect(false);
		}
	}

	protected void doShowFlashEffect(bool isEnable)
	{
		if(null != FlashSPR)
		{
			if(isEnable)
			{
				Vector3 FS = FlashSPR.transform.localScale;
				// FlashCount alternates between 0 and 1 because PlayMuzzleFlashEffect increments
				// it after showing, so FlashScales needs at least two entries. The x gain and the
				// equal y loss are added to the sprite's current scale.
				FlashCount %= 2;
				FS.x += FlashScales[FlashCount];
				FS.y -= FlashScales[FlashCount];
				FlashSPR.transform.localScale = FS;
			}

			FlashSPR.gameObject.SetActive(isEnable);
		}
	}

	public void PlayMuzzleFlashEffect(float Duration = 0.2f)
	{
        doShowFlashEffect(true);
        // The 0.2 s default only applies to direct callers; shots pass FlashDuration, which
        // defaults to 0.3 s.
        FlashElapsed = Time.time + Duration;
        FlashHide = false;
        FlashCount++;
	}

	protected void PlayRejectShell()
	{
		if(null != ShellOuter && null != ShellPrefabs)
		{
			Transform pShellOuter = ShellOuter;
			GameObject pClone = MonoSingleton<FactoryProjectiles>.Instance.CreateByPrefab(ShellPrefabs, pShellOuter.position, Quaternion.identity);
			if(pClone.GetComponent<Rigidbody>())
			{
				Rigidbody pRigidbody = pClone.GetComponent<Rigidbody>();
				// The push is 75% to 125% of ShellOutForce, for example 225 to 375 for the default
				// 300, along the outlet's -right axis.
				float fPower = Random.Range(ShellOutForce * 0.75f, ShellOutForce * 1.25f);
				pRigidbody.AddForce(-pShellOuter.right * fPower);

				pRigidbody.maxAngularVelocity = Random.Range(26.0f, 38.0f);
				// Linear and angular velocity are both set to 1.5 upward now, and the queued force
				// is added at the next physics step. The spin is capped by the random
				// maxAngularVelocity.
				pRigidbody.velocity = pRigidbody.angularVelocity = Vector3.up * 1.5f;

				MonoSingleton<FactoryProjectiles>.Instance.DelayDestroy(pClone, ShellLifeTime);
			}
		}
	}
}//Muzzle_Firearms
