/*
 * Keeps an actor's weapons and allows one weapon per WeaponClass, matched case-insensitively. It
 * tracks the current weapon and a pending one. Switching goes through SetCurrentWeapon: it records
 * the pending weapon and puts the old current weapon down, then doWeaponChange activates the
 * pending weapon, makes it current and raises OnNotify_ChangedWeapon. GiveOrSpawnWeapon builds a
 * weapon through the FactoryWeapons singleton and then reuses the held one, replaces it or adds
 * the new one. Initialize must run first because it creates the list, and events pass the
 * Instigator set by AttachTo.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InventorysComponent : ActorComponent
{
    public delegate void ENotify_WeaponUpdate( AActor aActor, Weapon aWeapon );
    public event ENotify_WeaponUpdate       OnNotify_AddWeapon;
    public event ENotify_WeaponUpdate       OnNotify_RemoveWeapon;

    public delegate void ENotify_WeaponChanged( AActor aActor, Weapon oldWeapon, Weapon newWeapon );
    public event ENotify_WeaponChanged      OnNotify_ChangedWeapon;

    public int                              WeaponNums
    {
        get { return AllEquipWeapon.Count; }
    }

    public List<Weapon>                     AllEquipWeapon
    {
        get;
        protected set;
    }

    public Weapon                           CurrWeapon
    {
        get;
        protected set;
    }

    public Weapon                           PendingWeapon
    {
        get;
        protected set;
    }

    public void                             Initialize()
    {
        AllEquipWeapon  = new List<Weapon>();
        CurrWeapon      = null;
        PendingWeapon   = null;
    }

    public Weapon                           FindWeaponType( string WeaponClass )
    {
        int tNum        = AllEquipWeapon.Count;
        for ( int i = 0; i < tNum; i++ )
        {
            // AddWeapon refuses a second weapon of a class already held, so normally at most one
            // entry matches, and the first match is returned.
            if ( 0 == string.Compare( AllEquipWeapon[i].WeaponClass, WeaponClass, true ) )
            {
                return AllEquipWeapon[i];
            }
        }

        return null;
    }

    public Weapon                           GiveOrSpawnWeapon( int WeaponID, Transform Socket )
    {
        // A new weapon is always created first. If one of the same class and the same WeaponID is
        // already held, the new one is destroyed and the held one is made current instead.
        Weapon weapon       = MonoSingleton< FactoryWeapons >.Instance.CreateWeaponByID( WeaponID );
        Weapon exitsWeapon  = FindWeaponType( weapon.WeaponClass );
        if ( null != exitsWeapon )
        {
            // Same class but a different ID: the old weapon is removed, which may switch the
            // current weapon, and destroyed before the new one is added.
            if ( exitsWeapon.WeaponID == weapon.WeaponID )
            {
                // destroy spawn weapon.
                MonoSingleton< FactoryWeapons >.Instance.DestroyWeapon( weapon );
                // set exist weapon to current ?
                if ( CurrWeapon != exitsWeapon )
                {
                    SetCurrentWeapon( exitsWeapon );
                }

                return exitsWeapon;
            }
            else
            {
                // remove exist weapon.
                RemoveWeapon( exitsWeapon );
                // destroy exist weapon.
                MonoSingleton< FactoryWeapons >.Instance.DestroyWeapon( exitsWeapon );
            }
        }

        // spawn weapon initialize.
        weapon.InitializeComponent();
        // The weapon is bound to the owning actor at the socket before AddWeapon, because
        // AddWeapon may activate it right away.
        weapon.PossessedBy( Instigator, Socket );

        // give spawn weapon.
        AddWeapon( weapon );

        // set it current by auto ???
        if ( null != weapon && weapon != CurrWeapon )
        {
            // AddWeapon already makes the weapon current when nothing was current. This branch
            // covers the case where another weapon was current.
            SetCurrentWeapon( weapon );
        }

        return weapon;
    }

    public void     ThrowActiveWeapon()
    {
        if ( null != CurrWeapon )
        {
            var oldWeapon   = CurrWeapon;
            // The weapon is put down and no weapon is current, but it stays in AllEquipWeapon.
            // Listeners receive null as the new weapon.
            doWeaponPutdown( CurrWeapon );
            CurrWeapon      = null;
            if ( null != OnNotify_ChangedWeapon )
            {
                OnNotify_ChangedWeapon( Instigator, oldWeapon, CurrWeapon );
            }
        }
    }

    public void     SwitchFirstWeapon()
    {
        if ( 0 < AllEquipWeapon.Count )
        {
            SwitchWeapon( AllEquipWeapon[0] );
        }
    }

    public void     SwitchToWeapon( int bestIndex )
    {
        // Indexes outside 0..WeaponNums-1 are ignored.
        if ( 0 <= bestIndex && bestIndex < WeaponNums )
        {
            SwitchWeapon( AllEquipWeapon[bestIndex] );
        }
    }

    public void     SwitchWeapon( Weapon bestWeapon )
    {
        if ( CurrWeapon != bestWeapon )
        {
            SetCurrentWeapon( bestWeapon );
        }
    }

    public void             SwitchNextWeapon()
    {
        if ( 0 < AllEquipWeapon.Count )
        {
            // The scan starts from the pending weapon if there is one, otherwise from the current
            // one.
            Weapon weapon   = CurrWeapon;
            if ( null != PendingWeapon )
            {
                weapon      = PendingWeapon;
            }

            Weapon bestWeapon   = null;
            bool scanForActive  = false;
            foreach ( var find in AllEquipWeapon )
            {
                // The flag is set on the element matching the start weapon, so the following
                // element is picked. Example: list [A,B,C] with B current picks C. With C current
                // the loop ends without a pick and wraps to A. With no weapon, the first entry is
                // picked.
                if ( scanForActive || null == weapon )
                {
                    // find next better weapon
                    bestWeapon  = find;
                    break;
                }
                
                if ( find == weapon )
                {
                    // ready scan forward pick active nearby find.
                    scanForActive   = true;
                }
            }

            // End of list found no best nearby weapon.
            if ( null == bestWeapon )
            {
                bestWeapon      = AllEquipWeapon[0];
            }

            // With a single weapon the pick equals the current weapon, so SwitchWeapon does
            // nothing.
            SwitchWeapon( bestWeapon );
        }
    }

    public void             SetCurrentWeapon( Weapon desiredWeapon )
    {
        // Pending is set before the putdown so that doWeaponChange below picks it up. The putdown
        // is skipped when the desired weapon is already current.
        PendingWeapon   = desiredWeapon;

        // plan a change
        if ( null != CurrWeapon && CurrWeapon != desiredWeapon )
        {
            doWeaponPutdown( CurrWeapon );
        }

        doWeaponChange();
    }

    protected void          doWeaponPutdown( Weapon putWeapon )
    {
        if ( null != putWeapon )
        {
            putWeapon.Putdown();
        }
    }

    protected void          doWeaponActive( Weapon actWeapon )
    {
        if ( null != actWeapon )
        {
            actWeapon.Activate();
        }
    }

    protected void          doWeaponChange()
    {
        if ( null != PendingWeapon )
        {
            // The previous weapon is captured before the overwrite so the event can report both
            // weapons.
            var oldWeapon   = CurrWeapon;
            doWeaponActive( PendingWeapon );
            CurrWeapon      = PendingWeapon;
            PendingWeapon   = null;
            if ( null != OnNotify_ChangedWeapon )
            {
                OnNotify_ChangedWeapon( Instigator, oldWeapon, CurrWeapon );
            }
        }
    }

    /// <summary>
    /// Returns true if this exact instance is held, or if any weapon of the same WeaponClass is
    /// held. Returns false for null.
    /// </summary>
    public bool             HasWeapon( Weapon aWeapon )
    {
        // no val-type
        if ( null != aWeapon )
        {
            // case unique.
            if ( 0 > AllEquipWeapon.IndexOf( aWeapon ) )
            {
                // case new weapon type, add to inventory.
                return null != FindWeaponType( aWeapon.WeaponClass );
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns false, changing nothing, for null, for an instance already held, or for a weapon
    /// whose class is already held.
    /// </summary>
    public bool             AddWeapon( Weapon aWeapon )
    {
        // no val-type
        if ( null != aWeapon )
        {
            // case unique.
            if ( 0 > AllEquipWeapon.IndexOf( aWeapon ) )
            {
                // case new weapon type, add to inventory.
                if ( null == FindWeaponType( aWeapon.WeaponClass ) )
                {
                    AllEquipWeapon.Add( aWeapon );
                    if ( null != OnNotify_AddWeapon )
                    {
                        OnNotify_AddWeapon( Instigator, aWeapon );
                    }

                    // set it current by auto ???
                    if ( null == CurrWeapon )
                    {
                        // The first weapon added to an empty hand becomes current automatically.
                        SetCurrentWeapon( aWeapon );
                    }

                    return true;
                }
            }
        }

        return false;
    }

    public void             RemoveWeapon( Weapon aWeapon )
    {
        // case valid.
        if ( 0 <= AllEquipWeapon.IndexOf( aWeapon ) )
        {
            // case active weapon, switch to next weapon.
            if ( aWeapon == CurrWeapon )
            {
                // detect next weapon,and set it current weapon.
                SwitchNextWeapon();
                // revert old weapon.
                doWeaponChange();
                // no other weapon to switch to: put it down, none is current.
                if ( aWeapon == CurrWeapon )
                {
                    ThrowActiveWeapon();
                }
            }

            // The weapon leaves the list only after the current weapon has been switched, so
            // SwitchNextWeapon still scans the full list. Example: with [A,B] and B current, A
            // becomes current. With [A] alone, A stays current and is thrown.
            AllEquipWeapon.Remove( aWeapon );
            if ( null != OnNotify_RemoveWeapon )
            {
                OnNotify_RemoveWeapon( Instigator, aWeapon );
            }

            // weapon unbind actor.
            aWeapon.UnPossessed();
        }
    }

    public void     DestroyAllWeapon()
    {
        // clear all weapons.
        while ( 0 < AllEquipWeapon.Count )
        {
            // Always takes index 0, because RemoveWeapon shrinks the list on each pass.
            var weapon  = AllEquipWeapon[0];
            if ( null != weapon )
            {
                weapon.Putdown();
                // remove from collection & notify.
                RemoveWeapon( weapon );
                // clear to base defaults
                weapon.ResetComponent();
                // remove to database.
                MonoSingleton< FactoryWeapons >.Instance.DestroyWeapon( weapon );
            }
        }
        // After the loop the list is cleared and both current and pending are reset, so no stale
        // references remain.
        AllEquipWeapon.Clear();

        // init values
        CurrWeapon      = null;
        PendingWeapon   = null;
    }
};
