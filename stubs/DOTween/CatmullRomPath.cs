// Stand-in for DOTween (DG.Tweening): the Catmull-Rom path of DOLocalPath, walked at constant speed.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    internal sealed class CatmullRomPath {
        private readonly List<Vector3> points = new List<Vector3>();
        private readonly bool closed;
        private readonly int resolution;
        private readonly List<float> lengths = new List<float>();   // cumulative length at each sample
        private float total;

        public CatmullRomPath(Vector3 start, Vector3[] waypoints, bool closePath, int resolution) {
            points.Add(start);
            foreach (var w in waypoints) {
                if (w != points[points.Count - 1]) points.Add(w);   // a repeated point would make a loop in the curve
            }
            if (closePath && points.Count > 1 && points[points.Count - 1] != start) points.Add(start);
            closed = closePath;
            this.resolution = Mathf.Max(1, resolution);

            Vector3 prev = points[0];
            lengths.Add(0f);
            for (int seg = 0; seg < points.Count - 1; seg++) {
                for (int i = 1; i <= this.resolution; i++) {
                    Vector3 p = Segment(seg, (float)i / this.resolution);
                    total += Vector3.Distance(prev, p);
                    lengths.Add(total);
                    prev = p;
                }
            }
        }

        // k in [0,1]: fraction of the path's length.
        public Vector3 PointAt(float k) {
            if (points.Count < 2 || total <= 0f) return points[points.Count - 1];
            float d = Mathf.Clamp01(k) * total;
            int idx = lengths.BinarySearch(d);
            if (idx < 0) idx = ~idx;
            if (idx <= 0) return points[0];
            if (idx >= lengths.Count) return points[points.Count - 1];
            float span = lengths[idx] - lengths[idx - 1];
            float sub = (idx - 1) + (span > 0f ? (d - lengths[idx - 1]) / span : 0f);   // sample units from the start
            int seg = Mathf.Min((int)(sub / resolution), points.Count - 2);
            return Segment(seg, (sub - seg * resolution) / resolution);
        }

        private Vector3 Segment(int seg, float u) {
            int last = points.Count - 1;
            Vector3 p0 = seg > 0 ? points[seg - 1] : (closed ? points[last - 1] : points[0]);
            Vector3 p1 = points[seg];
            Vector3 p2 = points[seg + 1];
            Vector3 p3 = seg + 2 <= last ? points[seg + 2] : (closed ? points[1] : points[last]);
            float u2 = u * u;
            float u3 = u2 * u;
            return 0.5f * ((2f * p1) + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * u2 + (3f * p1 - p0 - 3f * p2 + p3) * u3);
        }
    }
}
