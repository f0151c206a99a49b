/*
 * Keeps a controller's score, which never drops below zero, and raises OnNotify_ScoreChanged with
 * the controller and the new value whenever the score is set.
 */
using UnityEngine;


public class ScoreComponent : ControllerComponent
{
    public delegate void ENotify_ValueChanged(AController thisCtl, int Value);
    public event ENotify_ValueChanged OnNotify_ScoreChanged;


    protected int currentScore;
    

    public int CurrentScore { get { return currentScore; } }


    public override void Initialize()
    {
        currentScore = 0;
    }

    public void SetCurrentScore(int Value)
    {
        currentScore = Mathf.Max(0, Value);

        if (null != OnNotify_ScoreChanged)
        {
            OnNotify_ScoreChanged(Controller, currentScore);
        }
    }

    public bool IsNewRecord(int bestScore)
    {
        return  ((currentScore > bestScore));
    }

    /// <summary>
    /// Does nothing when no controller is attached; a negative value lowers the score but stops at
    /// 0, so 3 plus -5 gives 0.
    /// </summary>
    public void AddScore(int Value)
    {
        if (null != Controller)
        {
            SetCurrentScore(currentScore + Value);
        }
    }
}
