/*
 * Tracks the pickups inside the robot's trigger sphere. Entering adds a visible pickup and
 * subscribes to its OnNotify_Pickup, while leaving or that notification unsubscribes it and
 * removes it from the list. Clear drops every subscription before emptying the list.
 */
using UnityEngine;
using System.Collections.Generic;

//! a robot's sight of pickups: a trigger SphereCollider on a child of its controller
public class Trigger_Vision : MonoBehaviour
{
    public int                              TeamID = -1;

    public List<APickup>                    AllPickup = new List<APickup>();

    public void ModifyRadius( float fRadius )
    {
        SphereCollider aSphere = GetComponent< SphereCollider >();
        if ( null != aSphere )
        {
            aSphere.radius = fRadius;
        }
    }

    public void Clear()
    {
        for ( int i = 0; i < AllPickup.Count; i++ )
        {
            if ( null != AllPickup[i] )
            {
                AllPickup[i].OnNotify_Pickup -= onNotifyPickup;
            }
        }
        AllPickup.Clear();
    }

    public void OnTriggerEnter( Collider collider )
    {
        APickup aPickup = collider.GetComponentInParent< APickup >();
        // The Contains test stops a pickup with several colliders from being added and subscribed
        // once per collider.
        if ( null != aPickup && !aPickup.HasHidden && !AllPickup.Contains( aPickup ) )
        {
            aPickup.OnNotify_Pickup += onNotifyPickup;
            AllPickup.Add( aPickup );
        }
    }

    public void OnTriggerExit( Collider collider )
    {
        APickup aPickup = collider.GetComponentInParent< APickup >();
        if ( null != aPickup )
        {
            // Exit reuses the notify handler, so both cases share one removal path. For a pickup
            // that isn't listed, both the -= and the Remove do nothing.
            onNotifyPickup( null, aPickup );
        }
    }

    protected void onNotifyPickup( AActor aActor, APickup aPickup )
    {
        aPickup.OnNotify_Pickup -= onNotifyPickup;
        AllPickup.Remove( aPickup );
    }
}
