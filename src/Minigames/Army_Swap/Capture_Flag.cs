using UnityEngine;

//! The capture point of the minigame: soldiers take it for their team and lose it when they leave.
public class Capture_Flag : Capture_Point
{
    [SerializeField]
    protected bool              bFasterCapture      = false;

    public int                  CapturedTeamID      { get; protected set; } = -1;

    /// <summary>
    /// Only creatures count toward capturing; other actors in the area are ignored.
    /// </summary>
    public override bool        IsSpecifiedTarget( AActor aTarget ) { return aTarget.IsCreatures; }
    public override bool        IsFasterCapture()   { return bFasterCapture; }
    public override bool        CanCapture()        { return true; }
    public override bool        CanLost()           { return true; }
    public override void        Enter( int aTeamID ) { }
    public override void        Exit()              { }

    public override void        Captured( int aTeamID )
    {
        CapturedTeamID  = aTeamID;
        if ( null != AudioManager.Instance ) { AudioManager.Instance.Play_PointCaptured( transform.position ); }
    }

    public override void        Losted()
    {
        // -1 marks no owner, the same as the initial value.
        CapturedTeamID  = -1;
    }
};
