/*
 * Holds a controller's money, which is never negative. Setting and adding both go through
 * doChangeValue, which clamps the value and raises OnNotify_ValueChanged with the stored value.
 */
using UnityEngine;

public class MoneyComponent : ControllerComponent
{
    public delegate void ENotify_ValueChanged( AController thisCtl, int Value );
    public event ENotify_ValueChanged   OnNotify_ValueChanged;

    protected int                       currValue;

    public int                          CurrentValue
    {
        get { return currValue; }
    }

    public override void                Initialize()
    {
        currValue                       = 0;
    }

    public void                         SetValue( int Value )
    {
        doChangeValue( Value );
    }

    public void                         AddValue( int Value )
    {
        // AddValue is ignored when no controller is attached, while SetValue is not.
        if ( null != Controller )
        {
            SetValue( currValue + Value );
        }
    }

    protected void                      doChangeValue( int Value )
    {
        // Example: 5 plus -8 stores 0, and listeners receive 0.
        currValue                       = Mathf.Max( 0, Value );
        if ( null != OnNotify_ValueChanged )
        {
            OnNotify_ValueChanged( Controller, currValue );
        }
    }
};
