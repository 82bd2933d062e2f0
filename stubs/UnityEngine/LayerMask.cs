// Stand-in for the engine's LayerMask: a bit mask of layers, convertible to and from int.
namespace UnityEngine
{
    public struct LayerMask
    {
        private int mask;
        public int value { get => mask; set => mask = value; }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int i) => new LayerMask { mask = i };
    }
}
