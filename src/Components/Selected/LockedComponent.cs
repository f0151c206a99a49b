/*
 * Selection marker: Select shows the locked object and restarts its scale and alpha tweens from
 * the beginning, and Unselect hides it.
 */
using UnityEngine;

public class LockedComponent : SelectedComponent
{
    [SerializeField]
    protected TweenScale        TSLocked;
    [SerializeField]
    protected TweenAlpha        TALocked;

    public override void        Select()
    {
        TSLocked.gameObject.SetActive( true );
        TSLocked.ResetToBeginning();
        TSLocked.PlayForward();

        TALocked.ResetToBeginning();
        TALocked.PlayForward();
    }

    public override void        Unselect()
    {
        TSLocked.gameObject.SetActive( false );
    }
};
