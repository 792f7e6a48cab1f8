// Stands in for UnityEngine.WrapMode: how a curve or clip behaves outside its key range.
namespace UnityEngine {
    public enum WrapMode {
        Once = 1,
        Loop = 2,
        PingPong = 4,
        Default = 0,
        ClampForever = 8,
        Clamp = 1
    }
}
