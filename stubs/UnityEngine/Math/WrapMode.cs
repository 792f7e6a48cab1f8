// Stands in for UnityEngine.WrapMode: how a curve behaves outside its key range.
namespace UnityEngine
{
    public enum WrapMode
    {
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }
}
