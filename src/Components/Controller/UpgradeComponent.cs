/*
 * Tracks level and experience for a controller. Experience from AddExprs or AddLevels goes to
 * doAddExprs, which carries any overflow into levels using per-level thresholds from
 * DataManager.GetLevelExper and caps the result at MaxLevel. It then reports experience, the level
 * change and the upgrade, in that order. MaxLevel is a plain property that starts at 0.
 */
using UnityEngine;

public class UpgradeComponent : ControllerComponent
{
    public delegate void ENotify_ValueChanged( AController thisCtl, int Value, int MaxValue );
    public event ENotify_ValueChanged       OnNotify_ExpersChanged;

    public delegate void ENotify_ValueUpdate( AController thisCtl, int Value );
    public event ENotify_ValueUpdate        OnNotify_LevelUpdate;

    public delegate void ENotify_ValueUpgrade( AController thisCtl, int oldValue, int newValue );
    public event ENotify_ValueUpgrade       OnNotify_UpgradeLevel;

    public int                              MaxLevel
    {
        get;set;
    }
    public int                              currLvl     = 1;
    protected float                         currExper   = 0.0f;

    public bool                             IsUpperLimit
    {
        get { return currLvl >= MaxLevel; }
    }

    public int                              CurrentLevel
    {
        get { return currLvl; }
    }

    public int                              CurrentExper
    {
        // Experience is stored as a float and truncated when read.
        get { return (int)currExper; }
    }

    public override void                    Initialize()
    {
        currLvl                             = 1;
        currExper                           = 0;
    }

    public void                             AddExprs( float addVal )
    {
        doAddExprs( addVal, true );
    }

    public void                             AddLevels( int addVal, bool hasNotifyUL = true )
    {
        // Converts a level gain into experience by summing the thresholds of the levels being
        // passed. Example: currLvl 2, addVal 2 and MaxLevel 10 sum GetLevelExper(2) and
        // GetLevelExper(3). The existing currExper is then added in doAddExprs.
        int tLvl                            = Mathf.Min( MaxLevel, currLvl + addVal );
        int tTotalVal                       = 0;
        for ( int i = currLvl; i < tLvl; i++ )
        {
            tTotalVal                       += Singleton< DataManager >.Instance.GetLevelExper( i );
        }

        doAddExprs( tTotalVal, hasNotifyUL );
    }

    protected void                          doAddExprs( float addVal, bool hasNotifyUL )
    {
        // set of values
        int addCurrVal                      = Mathf.RoundToInt( addVal + currExper );
        int maxValue                        = Singleton< DataManager >.Instance.GetLevelExper( currLvl );
        // new level.
        int newLvl                          = currLvl;
        int oldLvl                          = currLvl;

        // UpgradeLevel ?
        while ( addCurrVal >= maxValue )
        {
            addCurrVal                      -= maxValue;
            newLvl                          += 1;
            maxValue                        = Singleton< DataManager >.Instance.GetLevelExper( newLvl );
        }
        // verify max level.
        if ( newLvl >= MaxLevel )
        {
            newLvl                          = MaxLevel;
            addCurrVal                      = 0;
            maxValue                        = 0;
        }

        // update values
        doChangeExper( addCurrVal, maxValue );
        // update level.
        if ( newLvl != oldLvl )
        {
            doChangeLevel( newLvl );
            // hasNotifyUL suppresses only OnNotify_UpgradeLevel. OnNotify_LevelUpdate from
            // doChangeLevel still fires.
            if ( hasNotifyUL && null != OnNotify_UpgradeLevel )
            {
                OnNotify_UpgradeLevel( Controller, oldLvl, newLvl );
            }
        }
    }

    protected void                          doChangeLevel( int Value )
    {
        var oldValue                        = currLvl;
        currLvl                             = Mathf.Max( 0, Value );
        // Level listeners are told only when the clamped value actually differs.
        if ( oldValue != currLvl && null != OnNotify_LevelUpdate )
        {
            OnNotify_LevelUpdate( Controller, currLvl );
        }
    }

    protected void                          doChangeExper( float Value, int MaxValue )
    {
        currExper                           = Mathf.Max( 0, Value );
        if ( null != OnNotify_ExpersChanged )
        {
            OnNotify_ExpersChanged( Controller, (int)currExper, MaxValue );
        }
    }
};
