using UnityEngine;
using System.Collections.Generic;

public class Capture_Trigger : MonoEnhance
{
    public delegate void        ENotify_ForceEnter( int TeamID, Color TeamColor, Capture_Trigger aTrigger );
    public event ENotify_ForceEnter OnNotify_ForceEnter;

    public delegate void        ENotify_ForceExit( Capture_Trigger aTrigger );
    public event ENotify_ForceExit  OnNotify_ForceExit;

    [SerializeField]
    protected Dictionary<int,Color>
                                InfoForces          = null; // <TeamId, TeamColor>
    [SerializeField]
    protected Capture_Point     affectedTarget      = null;

    private void        Awake()
    {
        InfoForces  = new Dictionary<int,Color>();
    }

    private void        OnTriggerEnter( Collider collider )
    {
        AActor agent = collider.GetComponentInParent< AActor >();
        if ( null != agent && agent.IsAlive )
        {
            ForceEnter( agent );
        }
    }

    private void        OnTriggerExit( Collider collider )
    {
        AActor agent = collider.GetComponentInParent< AActor >();
        if ( null != agent )
        {
            ForceExit( agent );
        }
    }

    public void         ForceRemove( int TeamID )
    {
        var TargetID    = TeamID;

        // remove member
        if ( InfoForces.ContainsKey( TargetID ) )
        {
            InfoForces.Remove( TargetID );
        }
        // notify
        if ( null != OnNotify_ForceExit )
        {
            OnNotify_ForceExit( this );
        }
    }

    public void         ForceEnter( AActor agent )
    {
        if ( null != agent && agent.IsAlive && affectedTarget.IsSpecifiedTarget( agent ) )
        {
            var TargetID    = agent.TeamID;

            // case1 : not found.
            if ( !InfoForces.ContainsKey( TargetID ) )
            {
                InfoForces.Add( TargetID, agent.PlayerColor );

                // register die notify
                AActor.ENotify_TargetEvent  del = new AActor.ENotify_TargetEvent( OnNotify_TargetDied );
                del                             += agent.OnNotify_EvtDied;
                agent.OnNotify_EvtDied          = del;

                // notify
                doValidationForce();
            }
        }
    }

    public void         ForceExit( AActor agent )
    {
        if ( null != agent && affectedTarget.IsSpecifiedTarget( agent ) )
        {
            var TargetID    = agent.TeamID;

            // case1 : found.
            if ( InfoForces.ContainsKey( TargetID ) )
            {
                InfoForces.Remove( TargetID );

                // remove die notify
                agent.OnNotify_EvtDied          -= OnNotify_TargetDied;

                // notify
                doValidationForce();
            }
        }
    }

    protected void      OnNotify_TargetDied( AActor thisTarget, AActor thisKiller )
    {
        if ( null != thisTarget )
        {
            ForceExit( thisTarget );
        }
    }

    public void         ValidationForce()
    {
        doValidationForce();
    }

    protected void      doValidationForce()
    {
        var forceCount  = InfoForces.Keys.Count;
        if ( 1 == forceCount )
        {
            if ( null != OnNotify_ForceEnter )
            {
                foreach ( KeyValuePair<int, Color> info in InfoForces )
                {
                    OnNotify_ForceEnter( info.Key, info.Value, this );
                }
            }
        }
        else if ( 0 == forceCount )
        {
            if ( null != OnNotify_ForceExit )
            {
                OnNotify_ForceExit( this );
            }
        }
    }
};
