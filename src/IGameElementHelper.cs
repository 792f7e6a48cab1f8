/// <summary>
/// A component in a game element's hierarchy that loads its own values after the trait's and is
/// refreshed once the element is set up.
/// </summary>
public interface IGameElementHelper
{
    void Load(SerializerHelper serializer);

    void Refresh();

    void Save(SerializerHelper serializer);
}
