/*
 * Shows a fill slider for a weapon's fire delay: a fire start resets and shows the slider, Update
 * advances it until full, and a shot or fire end hides it again. Weapons whose projectile
 * component reports IsUse_TraceMissile skip all of this.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HUDMagClip_Charge : HUDMagClip_Base
{
    [SerializeField] protected Slider SCharger = null;
    [SerializeField] protected TweenAlpha TACharger = null;

    /// <summary>
    /// True while the slider is filling; Update advances it only then.
    /// </summary>
    protected bool HasChared = false;
    protected float CharedDelay = 0f;
    protected float CharedElapsed = 0f;

    public override void ResetClip(Weapon aWeapon)
    {
        base.ResetClip(aWeapon);
        doResetClip();
    }

    public void Update()
    {
        if (HasChared)
        {
            doUpdateCharge(Time.deltaTime);
        }
    }

    protected void doUpdateCharge(float deltaTime)
    {
        float currCharged = 1f;
        CharedElapsed += deltaTime;
        // A 0.5 s delay is half full after 0.25 s. A 0 delay divides a positive elapsed time by
        // zero, which Min clamps to 1, so the slider fills in one frame.
        currCharged = Mathf.Min(1f, CharedElapsed / CharedDelay);
        SCharger.value = currCharged;

        HasChared = (1f > currCharged);

        // On reaching full, the alpha tween plays once unless it is already running.
        if(!HasChared && !TACharger.HasPlaying)
        {
            TACharger.enabled = true;
            TACharger.ResetToBeginning();
            TACharger.Play(true);
        }
    }

    protected void doResetClip()
    {
        SCharger.gameObject.SetActive(false);
        TACharger.ResetToBeginning();
        TACharger.enabled = false;

        HasChared = false;
        CharedDelay = 0f;
        CharedElapsed = 0f;
        SCharger.maxValue = 1f;
        SCharger.value = 0f;
    }

    protected void doPlayStart(float aDelay)
    {
        // Clears any earlier charge so each fire start counts from zero.
        doResetClip();

        HasChared = true;
        CharedDelay = aDelay;
        SCharger.gameObject.SetActive(true);
    }

    protected void doPlayEnd()
    {
        doResetClip();
    }

    public override void OnNotify_PlayStart(Weapon aWeapon, float fireDelay)
    {
        if (!aWeapon.ProjectileComp.IsUse_TraceMissile)
        {
            base.OnNotify_PlayStart(aWeapon, fireDelay);
            doPlayStart(fireDelay);
        }
    }

    public override void OnNotify_PlayOnce(Weapon aWeapon)
    {
        if (!aWeapon.ProjectileComp.IsUse_TraceMissile)
        {
            base.OnNotify_PlayOnce(aWeapon);
            doPlayEnd();
        }
    }

    public override void OnNotify_PlayFinished(Weapon aWeapon)
    {
        if (!aWeapon.ProjectileComp.IsUse_TraceMissile)
        {
            base.OnNotify_PlayFinished(aWeapon);
            doPlayEnd();
        }
    }
}
