/// <summary>
/// Marks a camera height anchor in a module: the spawner adds its position to the camera
/// locations the game camera follows.
/// </summary>
public class CameraLocation : GameElementTraits
{
}
