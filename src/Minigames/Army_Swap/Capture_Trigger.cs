/*
 * Tracks the actors inside that affectedTarget.IsSpecifiedTarget accepts, grouped in InfoForces by
 * team, with each team's color taken from its first member to enter. Listeners get
 * OnNotify_ForceEnter only while exactly one team is present and OnNotify_ForceExit when none is.
 * A contested zone raises nothing. Members are also dropped when they die. affectedTarget must be
 * assigned, because ForceEnter and ForceExit call it without a null check.
 */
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
    protected List<AActor>      InfoMembers         = null; // actors inside
    [SerializeField]
    protected Capture_Point     affectedTarget      = null;

    private void        Awake()
    {
        // Awake always starts from empty collections, replacing any serialized InfoForces.
        InfoForces  = new Dictionary<int,Color>();
        InfoMembers = new List<AActor>();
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

    /// <summary>
    /// Drops the team entry but not its members in InfoMembers, and raises ForceExit regardless of
    /// how many teams remain.
    /// </summary>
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
        if ( null != agent && agent.IsAlive && affectedTarget.IsSpecifiedTarget( agent ) && !InfoMembers.Contains( agent ) )
        {
            var TargetID    = agent.TeamID;
            InfoMembers.Add( agent );

            // register die notify
            AActor.ENotify_TargetEvent  del = new AActor.ENotify_TargetEvent( OnNotify_TargetDied );
            del                             += agent.OnNotify_EvtDied;
            agent.OnNotify_EvtDied          = del;

            // case1 : not found.
            if ( !InfoForces.ContainsKey( TargetID ) )
            {
                InfoForces.Add( TargetID, agent.PlayerColor );

                // notify
                doValidationForce();
            }
        }
    }

    public void         ForceExit( AActor agent )
    {
        // List.Remove returns false for actors not tracked, so their exits are ignored.
        if ( null != agent && affectedTarget.IsSpecifiedTarget( agent ) && InfoMembers.Remove( agent ) )
        {
            var TargetID    = agent.TeamID;

            // remove die notify
            agent.OnNotify_EvtDied          -= OnNotify_TargetDied;

            // case1 : found, and no teammate left inside.
            if ( InfoForces.ContainsKey( TargetID ) && !InfoMembers.Exists( a => a.TeamID == TargetID ) )
            {
                InfoForces.Remove( TargetID );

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
        // Example: only red present raises ForceEnter for red, red and blue raises nothing, and an
        // empty zone raises ForceExit. When blue leaves a contested zone, red is announced again.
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
