/// <summary>
/// A bank of clouds between buildings. It is not solid: a player who sinks into it falls through
/// (GameStatePlaying's death check reads its Boundable).
/// </summary>
public class CloudBridge : GameElementTraits
{
    public override void Load(SerializerHelper serializer)
    {
        GetComponent<Boundable>().Bounds = serializer.LoadBounds();
    }
}
