/*
 * Base for the ammo clip widgets: it holds the weapon class names a widget serves and provides
 * empty event hooks that subclasses override.
 */
using UnityEngine;

public class HUDMagClip_Base : MonoBehaviour
{
    [SerializeField] protected string[] bindWeapType = null;

    /// <summary>
    /// Compares each listed name with exact, case-sensitive string equality and returns false when
    /// none match.
    /// </summary>
    public bool IsWeaponType(string weapType)
    {
        bool isCheck = false;

        int size = bindWeapType.Length;
        for (int i = 0; i < size; i++)
        {
            if(bindWeapType[i] == weapType)
            {
                isCheck = true;
                break;
            }
        }

        return isCheck;
    }

    public virtual void ResetClip(Weapon newWeapon)
    {
    }

    public virtual void OnNotify_PlayStart(Weapon aWeapon, float fireDelay)
    {
    }
     
    public virtual void OnNotify_PlayOnce(Weapon aWeapon)
    {
    }

    public virtual void OnNotify_PlayFinished(Weapon aWeapon)
    {
    }

    public virtual void OnNotify_AmmoReload(WeaponAmmunitionComponent AmmoComp, float amount)
    {
    }

    public virtual void OnNotify_AmmoUpdated(WeaponAmmunitionComponent AmmoComp, float amount)
    {
    }
}
