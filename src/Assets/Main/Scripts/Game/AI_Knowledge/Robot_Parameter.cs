/*
 * Holds inspector-set tuning for one robot: per-task timing values adjusted by an AI type, plus
 * aggression, reaction time and wander radius.
 */
using UnityEngine;

public class Robot_Parameter : MonoBehaviour
{
    [System.Serializable]
    public class TTimeElem
    {
        public int TimeR;
        public bool Enable = true;
    }

    protected int AIType;

    public TTimeElem Think;
    public TTimeElem Vision;
    public TTimeElem Arbitration;

    protected float AIFactor = 1.0f;

    public float Aggressive = 50.0f;    // 0 ~ 100. 
    public float ReactionTime = 0.2f;   // unit: second
    public float Wander_Radius = 5.0f;  // unit: unit.

    /// <summary>
    /// Initialize stores aiType minus one, so type 3 adds 6 to the think time and 2 to the vision
    /// time; both times have a floor of 1.
    /// </summary>
    public int ThinkTime { get { return Mathf.Max(1, (Think.TimeR + 3 * AIType)); } }
    public int VisionTime { get { return Mathf.Max(1, (Vision.TimeR + 1 * AIType)); } }
    public int ArbitrationTime { get { return Arbitration.TimeR; } }

    public void Initialize(int aiType)
    {   
        AIType = aiType - 1;
    }
}
