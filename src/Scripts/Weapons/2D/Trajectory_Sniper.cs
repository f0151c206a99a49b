/*
 * Shows a sniper aiming line with a LineRenderer and animates its width. PlayZoomIn widens it from
 * 0.05 to 0.1 over a given time and leaves it shown. PlayZoomOut narrows it from 0.14 to 0.05 over
 * 0.5 s and then hides it. FixedUpdate drives both animations from the stored end time, and a
 * LineRenderer on the same object is required.
 */
using UnityEngine;

namespace Weapons
{
    /// <summary>
    /// 狙击弹道
    /// </summary>
    public class Trajectory_Sniper : MonoEnhance
    {
        public Trajectory_Sniper()
        {
        }

        protected LineRenderer snipeLine;

        protected bool needLerp;
        protected float ZoomOutTime = 0.5f;
        protected float lerpDuration;
        protected float lerpEndTime;
        protected float lerpStartW;
        protected float lerpEndW;

        public void Awake()
        {
            snipeLine = GetComponent<LineRenderer>();
            snipeLine.enabled = false;
            needLerp = false;
        }

        public void SetColor(Color cr)
        {
            cr.a = 0.6f;
            snipeLine.startColor = cr;
            snipeLine.endColor = cr;
        }

        public void SetPosition(Vector3 StartPos, Vector3 EndPos)
        {
            // Both ends are flattened to height 2.0, so the line lies in a horizontal plane.
            EndPos.y = StartPos.y = 2.0f;

            snipeLine.SetPosition(0, StartPos);
            snipeLine.SetPosition(1, EndPos);
        }

        public void PlayZoomIn(float Duration)
        {
            // A running animation blocks new ones until it ends or PlayStop is called.
            if(needLerp)
            {
                return;
            }

            needLerp = true;
            snipeLine.enabled = true;
            snipeLine.startWidth = 0.05f;
            snipeLine.endWidth = 0.05f;

            lerpEndTime = Time.time + Duration;
            lerpDuration = Duration;
            lerpStartW = 0.05f;
            lerpEndW = 0.1f;
        }

        public void PlayZoomOut()
        {
            if(needLerp)
            {
                return;
            }

            needLerp = true;
            snipeLine.enabled = true;
            snipeLine.startWidth = 0.14f;
            snipeLine.endWidth = 0.14f;

            lerpEndTime = Time.time + ZoomOutTime;
            lerpDuration = ZoomOutTime;
            lerpStartW = 0.14f;
            lerpEndW = 0.05f;
        }

        public void PlayStop(bool resetEnable = true)
        {
            needLerp = false;
            // With resetEnable true the line is hidden; with false it keeps its current
            // visibility.
            snipeLine.enabled = snipeLine.enabled && !resetEnable;
        }

        public void FixedUpdate()
        {
            if(needLerp)
            {
                if(Time.time >= lerpEndTime)
                {
                    // Only a narrowing animation (start wider than end, as in zoom out) hides the
                    // line when it finishes.
                    PlayStop((lerpStartW > lerpEndW));
                    return;
                }

                // LerpPos is the remaining fraction, 1 at the start falling to 0 at the end. For
                // example, 0.25 s into a 0.5 s zoom out it is 0.5.
                float LerpPos = (lerpEndTime - Time.time) / lerpDuration;
                LerpPos = Mathf.Min(1.0f, LerpPos);
                LerpPos = Mathf.Max(0.0f, LerpPos);

                float LerpW = Interpolation.Linear(lerpEndW, lerpStartW, LerpPos);
                snipeLine.startWidth = LerpW;
                snipeLine.endWidth = LerpW;
            }
        }
    }//Trajectory_Sniper
}//namespace
