/*
 * Draws a laser beam with a LineRenderer in one of four shapes: straight, curved, zigzag polyline,
 * or orbiting around the emitter. SetMaxLength sets the full length and radius first. Then
 * SetLength places control points for the chosen shape, samples up to 32 points in the beam's
 * local frame and copies them to the LineRenderer. The sampled share grows with BeamLength, so a
 * partial length draws the front part of the full shape. SetLength also moves the optional start
 * and impact transforms, and Update scrolls the texture when UV animation is on.
 */
using UnityEngine;

public class LaserBeam : MonoBehaviour
{
    protected LineRenderer LineR;
    protected float LineW;
    public float BeamWidth { get; protected set; }

    public const int
    NUMBER_OF_SEGMENTS = 4,
    NUMBER_OF_CONTRLS = 4,
    NUMBER_OF_POINTS = 32;

    public const float
    CURVE_MIN_LENGTH = 0.3f,
    CURVE_OFFSET = 4f,
    POLYLINE_OFFSET = 1f;

    public bool
    IsRotateARound,
    IsBeamPolyLine,
    IsBeamCurve,
    IsBeamLR;

    public Vector3[] LaserPoints;
    public int NumberOfPoints;

    protected Vector3 LineStartPos = Vector3.zero;
    protected Vector3 LineLastPos = Vector3.zero;
    protected Vector3 LineMidPos = Vector3.zero;
    protected Vector3 LineMidPos_1 = Vector3.zero;
    protected Vector3 LineMidPos_2 = Vector3.zero;

    public float BeamScale = 0.0f;
    protected float BeamRadius = 0.0f;
    protected float BeamLength = 0.0f;
    protected float BeamMaxLength = 0.0f;

    public bool HasUVAni = false;
    public float UVTime = 0.0f;
    private float animateUVTime = 0.0f;

    public Transform
    LaserStart,
    LaserImpact;

    protected float initialBeamOffset;

    void Awake( )
    {
        LineR = GetComponentInChildren<LineRenderer>();
        // The base width is cached so that SetWidth can scale from it rather than from the last
        // value set.
        LineW = LineR.startWidth;
        IsRotateARound = false;
        IsBeamPolyLine = false;
        IsBeamCurve = false;
        // The array has 33 slots: index 0 holds the beam origin and indices 1 to 32 hold the
        // sampled points.
        LaserPoints = new Vector3[NUMBER_OF_POINTS+1];
        NumberOfPoints = 0;

        // A random start offset of 0 to 5 keeps the textures of several beams from scrolling in
        // step.
        initialBeamOffset = Random.Range(0f, 5f);
    }

    public void InitializeComponent()
    {
        LineStartPos = Vector3.zero;
        LineLastPos = Vector3.zero;
        LineMidPos = Vector3.zero;
        LineMidPos_1 = Vector3.zero;
        LineMidPos_2 = Vector3.zero;

        IsRotateARound = false;
        IsBeamPolyLine = false;
        IsBeamCurve = false;

        BeamWidth = LineW;
    }

    public void Update()
    {
        if(HasUVAni){
            animateUVTime += Time.deltaTime;
            // The timer wraps back to 0 once it passes 1 second, so the offset repeats that cycle
            // plus the fixed random start.
            if(animateUVTime > 1.0f){
                animateUVTime = 0f;
            }
            LineR.material.SetTextureOffset( "_MainTex",  new Vector2(animateUVTime * UVTime + initialBeamOffset, 0));
        }
    }

    public void SetWidth(float aW)
    {
        // For example, a base width of 0.2 with aW of 1.5 gives 0.3.
        BeamWidth = LineW * aW;
        LineR.widthMultiplier = BeamWidth;
    }

    public void SetLength(float aLength, bool updateLineR = true)
    {
        const float SCALE_FACTOR = 0.1f;

        BeamLength = aLength;

        // The shapes are checked as curve, then polyline, then orbit, then straight; doRecalcLineR
        // checks orbit first.
        if(IsBeamCurve){
            doUpdateTrajectory_Curve();
        }else if(IsBeamPolyLine){
            doUpdateTrajectory_PolyLine();
        }else if(IsRotateARound){
            doUpdateTrajectory_ARound();
        }else{
            doUpdateTrajectory_MidPos();
        }

        if(updateLineR){
            doRecalcLineR();
            doUpdateLineR();
        }

        if(null != LaserStart){
            LaserStart.position = transform.position + (transform.forward * SCALE_FACTOR);
        }

        if(null != LaserImpact){
            // In orbit mode, LineLastPos comes from doRecalcLine_ARound, so it is only current
            // when updateLineR is true. Other shapes put the impact point straight ahead at
            // BeamLength - 0.1, whatever the drawn shape.
            Vector3 LnLast = transform.TransformDirection(LineLastPos);
            if(!IsRotateARound){
                LnLast = transform.forward * (BeamLength - SCALE_FACTOR);
            }
            LaserImpact.position = transform.position + LnLast;
        }
    }

    public void SetMaxLength(float aMaxLen, float aRadius)
    {
        BeamRadius = aRadius;
        BeamMaxLength = aMaxLen;
    }

    public void AddTrackPos(Vector3 Pos)
    {

    }

    public void UpdateLinePoints()
    {
        doRecalcLineR();
        doUpdateLineR();
    }

    public Vector3 GetMidPoint(int index)
    {
        // Index modulo 3 picks 25%, 50% or 75% of BeamLength, so index 4 gives 50%. Because C# %
        // keeps the sign, index -1 gives the beam origin.
        index = index % 3;
        Vector3 LocalMidPos = Vector3.forward * (BeamLength * (1+index) * 0.25f);
        return transform.TransformPoint(LocalMidPos);
    }

    protected void doUpdateTrajectory_ARound()
    {
        // Only the start is set here; the end point is computed while sampling.
        LineStartPos    = Vector3.forward * BeamRadius;
    }

    protected void doUpdateTrajectory_PolyLine()
    {
        LineStartPos    = Vector3.zero;
        LineLastPos     = Vector3.forward * (BeamMaxLength);
        // The points sit at 0, 16.7%, 50%, 83% and 100% of the full length. The middle point is
        // pushed 1 unit to one side and the two inner points to the other, which makes a zigzag;
        // IsBeamLR mirrors it.
        LineMidPos      = Vector3.forward * (BeamMaxLength * 0.5f);

        LineMidPos_1    = LineStartPos + Vector3.forward * (BeamMaxLength *  0.167f);
        LineMidPos_2    = LineStartPos + Vector3.forward * (BeamMaxLength * 0.830f);
        if(!IsBeamLR){
            LineMidPos      += Vector3.right * + POLYLINE_OFFSET;
            LineMidPos_1    += Vector3.right * - POLYLINE_OFFSET;
            LineMidPos_2    += Vector3.right * - POLYLINE_OFFSET;
        }else{
            LineMidPos      += Vector3.right * - POLYLINE_OFFSET;
            LineMidPos_1    += Vector3.right * + POLYLINE_OFFSET;
            LineMidPos_2    += Vector3.right * + POLYLINE_OFFSET;
        }
    }

    protected void doUpdateTrajectory_Curve()
    {
        LineStartPos    = Vector3.forward * CURVE_MIN_LENGTH;
        LineLastPos     = Vector3.forward * (BeamMaxLength);
        LineMidPos      = Vector3.forward * (BeamMaxLength * 0.5f);

        // The inner control points at 25% and 75% are pushed 4 units to opposite sides, which
        // bends the Bezier into an S shape; IsBeamLR mirrors it.
        LineMidPos_1    = LineStartPos + Vector3.forward * (BeamMaxLength * 0.25f);
        LineMidPos_2    = LineStartPos + Vector3.forward * (BeamMaxLength * 0.75f);
        if(!IsBeamLR){
            LineMidPos_1    += Vector3.right * - CURVE_OFFSET;
            LineMidPos_2    += Vector3.right * + CURVE_OFFSET;
        }else{
            LineMidPos_1    += Vector3.right * + CURVE_OFFSET;
            LineMidPos_2    += Vector3.right * - CURVE_OFFSET;
        }
    }

    protected void doUpdateTrajectory_MidPos()
    {
        LineStartPos    = Vector3.zero;
        LineLastPos     = Vector3.forward * (BeamLength);
        // The straight beam ends at the current BeamLength; only the end point is used when
        // drawing.
        LineMidPos      = Vector3.forward * (BeamMaxLength * 0.5f);
        LineMidPos_1    = Vector3.forward * (BeamMaxLength * 0.25f);
        LineMidPos_2    = Vector3.forward * (BeamMaxLength * 0.75f);
    }


    protected void doRecalcLine_Curve()
    {
        float NormalLen = BeamLength / BeamMaxLength;
        // For example, a length of 5 out of 10 gives 16 samples with t from 0 to 15/32, so half
        // the curve is drawn. BeamLength must not exceed BeamMaxLength, since more than 32 samples
        // would not fit in LaserPoints.
        int numOfPoints = Mathf.CeilToInt(NUMBER_OF_POINTS * NormalLen);
        NumberOfPoints = numOfPoints + 1;

        LaserPoints[0] = Vector3.zero;
        for (int i = 0; i < numOfPoints; i++)
        {
            float    t       = (float)i / NUMBER_OF_POINTS;
            Vector3  bPoint  = Vector3.zero;

            TrajectoryUtility.BezierCurve(t, out bPoint, LineStartPos, LineMidPos_1, LineMidPos_2, LineLastPos);
    
            LaserPoints[i+1] = bPoint;
        }
    }

    protected void doRecalcLine_PolyLine()
    {
        float NormalLen = BeamLength / BeamMaxLength;
        int numOfPoints = Mathf.CeilToInt(NUMBER_OF_POINTS * NormalLen);
        NumberOfPoints = numOfPoints + 1;

        LaserPoints[0] = Vector3.zero;
        for (int i = 0; i < numOfPoints; i++)
        {
            float    t       = (float)i / NUMBER_OF_POINTS;
            Vector3  lPoint  = Vector3.zero;

            // Each branch remaps t to 0–1 within its segment. For example, t = 0.25 gives (0.25 -
            // 0.167) / 0.334 ≈ 0.25 of the way from the first inner point to the middle point.
            if(0.167f >= t){
                lPoint  = TrajectoryUtility.Linear(t / 0.167f, LineStartPos, LineMidPos_1);
            }else if(0.5f >= t){
                lPoint  = TrajectoryUtility.Linear((t - 0.167f) / 0.334f, LineMidPos_1, LineMidPos);
            }else if(0.83f >= t){
                lPoint  = TrajectoryUtility.Linear((t - 0.5f) / 0.334f, LineMidPos, LineMidPos_2);
            }else{
                lPoint  = TrajectoryUtility.Linear((t - 0.83f) / 0.167f, LineMidPos_2, LineLastPos);
            }

            LaserPoints[i+1] = lPoint;
        }
    }

    protected void doRecalcLine_ARound()
    {
        float NormalLen = BeamLength / BeamMaxLength;
        int numOfPoints = Mathf.CeilToInt(NUMBER_OF_POINTS * NormalLen);
        NumberOfPoints = numOfPoints + 1;

        LaserPoints[0] = Vector3.zero;
        for (int i = 0; i < numOfPoints; i++)
        {
            float    t       = (float)i / NUMBER_OF_POINTS;
            float    w       = 1f;
            Vector3  x3Result = TrajectoryUtility.Around(ref t, LineStartPos, Vector3.zero, w);
    
            LaserPoints[i+1] = x3Result;
        }

        // The impact marker in orbit mode uses the last sample. With zero length no samples are
        // taken, so this is the origin.
        LineLastPos = LaserPoints[numOfPoints];
    }


    protected void doRecalcLineR()
    {
        if(IsRotateARound){
            doRecalcLine_ARound();
        }else if(IsBeamCurve){
            doRecalcLine_Curve();
        }else if(IsBeamPolyLine){
            doRecalcLine_PolyLine();
        }else{
            // A straight beam needs only the origin and its end point.
            NumberOfPoints = 2;

            LaserPoints[0] = Vector3.zero;
            LaserPoints[1] = LineLastPos;
        }
    }

    protected void doUpdateLineR()
    {
        // positionCount is set first so that every SetPosition index that follows is in range.
        LineR.positionCount = NumberOfPoints;

        for (int i = 0; i < NumberOfPoints; i++)
        {
            LineR.SetPosition(i, LaserPoints[i]);
        }
    }
}
