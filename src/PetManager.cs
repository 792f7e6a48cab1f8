/// <summary>
/// Holds the pet that runs along with the player; null while the player has none.
/// </summary>
public class PetManager
{

    public PetBehaviour CurrentPet { get; set; }
}
