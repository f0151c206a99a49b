/*
 * Trigger volume that keeps AllVision, the list of living creature actors not on its TeamID that
 * are inside it. It forwards enter, stay and leave to optional delegates. Each agent that
 * qualifies on entry is subscribed to OnNotify_EvtDied, so a death removes it as if it had left.
 * Stay callbacks are throttled to one round every 0.2 seconds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AVolume : AObject
{
    public delegate void ENotify_OnEvent( AActor aActor );
    public ENotify_OnEvent                  OnNotify_OnEnter;
    public ENotify_OnEvent                  OnNotify_OnLeave;
    public ENotify_OnEvent                  OnNotify_OnStay;

    public int                              TeamID = -1;

    protected float                         hitedTime;

    public List<AActor>                     AllVision = new List<AActor>();

    public virtual void DoEnter( AActor aActor )
    {
        if ( null != OnNotify_OnEnter )
        {
            OnNotify_OnEnter( aActor );
        }
    }

    public virtual void DoLeave( AActor aActor )
    {
        if ( null != OnNotify_OnLeave )
        {
            OnNotify_OnLeave( aActor );
        }
    }

    public virtual void DoStay( AActor aActor )
    {
        if ( null != OnNotify_OnStay )
        {
            OnNotify_OnStay( aActor );
        }
    }

    public override void Awake()
    {
        base.Awake();
        hitedTime   = 0.0f;
    }

    public void OnTriggerEnter( Collider collider )
    {
        // case: agent enter.
        AActor agent = collider.GetComponentInParent< AActor >();
        if ( null != agent )
        {
            // Only living creatures not on this volume's TeamID are tracked. Other actors are
            // ignored on entry.
            if ( agent.IsCreatures && agent.IsAlive && !agent.IsSameTeam( TeamID ) )
            {
                agent.OnNotify_EvtDied += onNotifyAgentDied;

                // The Contains check keeps one entry per actor, even when several of its colliders
                // enter.
                if ( !AllVision.Contains( agent ) )
                {
                    AllVision.Add( agent );
                    DoEnter( agent );
                }
            }
        }
    }

    public void OnTriggerStay( Collider collider )
    {
        // hitedTime holds the earliest time of the next stay round, and Awake sets it to 0 so the
        // first round runs at once. One round calls DoStay for every actor in AllVision, whichever
        // collider triggered it.
        if ( hitedTime > Time.time ) { return; }
        hitedTime = Time.time + 0.2f;

        int VisionNum = AllVision.Count;
        for ( int i = 0; i < VisionNum; i++ )
        {
            DoStay( AllVision[i] );
        }
    }

    public void OnTriggerExit( Collider collider )
    {
        // case: agent leave.
        AActor agent = collider.GetComponentInParent< AActor >();
        if ( null != agent )
        {
            // The death handler is detached on exit whether or not the actor was tracked.
            agent.OnNotify_EvtDied -= onNotifyAgentDied;

            if ( AllVision.Contains( agent ) )
            {
                DoLeave( agent );
                AllVision.Remove( agent );
            }
        }
    }

    protected void onNotifyAgentDied( AActor aAgent, AActor aKiller )
    {
        if ( null != aAgent )
        {
            // A dying actor detaches the handler and leaves through DoLeave, so listeners see a
            // death as a departure.
            aAgent.OnNotify_EvtDied -= onNotifyAgentDied;

            if ( AllVision.Contains( aAgent ) )
            {
                DoLeave( aAgent );
                AllVision.Remove( aAgent );
            }
        }
    }
}
