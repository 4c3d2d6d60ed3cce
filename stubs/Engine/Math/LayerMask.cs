// Stand-in for the Unity engine: LayerMask.
using System;

namespace UnityEngine
{
    /// <summary>A bit mask of layers (bit n set means layer n is included); converts to and from int.</summary>
    [Serializable]
    public struct LayerMask
    {
        int mask;

        public int value
        {
            get { return mask; }
            set { mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m.mask = intVal;
            return m;
        }
    }
}
