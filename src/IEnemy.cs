/// <summary>
/// A level element that hurts the player and can be blown up.
/// </summary>
public interface IEnemy
{
    void Explode();
}
