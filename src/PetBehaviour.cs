using UnityEngine;

/// <summary>
/// A pet that runs along with the player during a run, keeping an offset from it.
/// </summary>
public abstract class PetBehaviour : MonoBehaviour
{
    public Vector3 offset = new Vector3(-1.0f, 1.0f, 0.0f);
    public float followSpeed = 5.0f;

    protected Game game;
    protected GamePlayer player;

    public virtual void Begin(Game game, GamePlayer player)
    {
        this.game = game;
        this.player = player;
        transform.position = player.transform.position + offset;
        gameObject.SetActive(true);
    }

    public virtual void Step()
    {
        transform.position = Vector3.Lerp(transform.position, player.transform.position + offset, Mathf.Clamp01(followSpeed * Time.deltaTime));
    }

    public virtual void End()
    {
        gameObject.SetActive(false);
    }
}
