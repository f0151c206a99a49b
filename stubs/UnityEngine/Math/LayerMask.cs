// Stand-in for UnityEngine (Unity engine core): LayerMask.
using System;

namespace UnityEngine {
    [Serializable]
    public struct LayerMask {
        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
        public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

        public override string ToString() { return m_Mask.ToString(); }
    }
}
