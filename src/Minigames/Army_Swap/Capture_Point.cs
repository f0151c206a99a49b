/*
 * Abstract contract that Capture_Controll and Capture_Trigger consult: which actors count, capture
 * speed, permission to capture or lose, and callbacks for captured, enter, exit and lost.
 */
using UnityEngine;
using UnityEngine.AI;

public abstract class Capture_Point : MonoEnhance
{
    public abstract bool        IsSpecifiedTarget( AActor aTarget );
    public abstract bool        IsFasterCapture();
    public abstract bool        CanCapture();
    public abstract bool        CanLost();
    public abstract void        Captured( int aTeamID );
    public abstract void        Enter( int aTeamID );
    public abstract void        Exit();
    public abstract void        Losted();
};
