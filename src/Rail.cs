/// <summary>
/// A rail whose top edge (of its Boundable) the player grinds on after landing on it.
/// </summary>
public class Rail : GameElementTraits
{
    public override void Load(SerializerHelper serializer)
    {
        GetComponent<Boundable>().Bounds = serializer.LoadBounds();
    }
}
