/*
 * Initialize saves the rotor's starting volume and hides the object. RevealAnimation and
 * GameStarted restart the rotor at that volume, and GameStarted also sets the target that Update
 * needs before it moves anything. FadeRotorSound fades on the rotorFade fiber, which StartRotor
 * and the main-menu reset terminate, so an old fade cannot silence a restarted rotor.
 */
using System.Collections;
using Fibers;
using UnityEngine;

/// <summary>
/// The helicopter of a run, on its own object with its rotor AudioSource. The intro reveals it;
/// then it follows the player ahead and above, climbs away over modules that do not allow it, and
/// is hidden again once the game is back in the main menu.
/// </summary>
public class Helicopter : MonoBehaviour
{
    public Vector3 followOffset = new Vector3(4f, 4f, 2f);
    public float awayHeight = 20f;
    public float followSpeed = 2f;
    public float rotorFadeDuration = 1f;
    public AnimationCurve revealCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    private Game game;
    private Transform target;
    private AudioSource rotorSound;
    private float rotorVolume;
    private Fiber rotorFade = new Fiber();

    public bool ChopperAllowed { get; set; }

    public void Initialize(Game game)
    {
        this.game = game;
        this.rotorSound = this.GetComponent<AudioSource>();
        // Saved once, so every restart returns to the volume set on the component and never to a
        // faded one.
        this.rotorVolume = this.rotorSound.volume;
        this.gameObject.SetActive(false);
    }

    public IEnumerator RevealAnimation(Vector3 from, Vector3 to, float duration)
    {
        this.StartRotor();
        yield return FiberAnimations.MoveTransform(this.transform, from, to, this.revealCurve, duration);
    }

    public void GameStarted(Game game)
    {
        this.target = game.Player._transform;
        this.ChopperAllowed = true;
        this.StartRotor();
    }

    public void FadeRotorSound()
    {
        this.rotorFade.Start(this.FadeRotor());
    }

    private void StartRotor()
    {
        this.rotorFade.Terminate();
        this.rotorSound.volume = this.rotorVolume;
        if (!this.rotorSound.isPlaying)
        {
            this.rotorSound.Play();
        }
    }

    private IEnumerator FadeRotor()
    {
        float from = this.rotorSound.volume;
        // From volume 0.8 over 1 second, time 0.5 gives 0.4; the loop ends short of zero, so Stop
        // ends the sound.
        for (float time = 0f; time < this.rotorFadeDuration; time += Time.deltaTime)
        {
            this.rotorSound.volume = Mathf.Lerp(from, 0f, time / this.rotorFadeDuration);
            yield return null;
        }
        this.rotorSound.Stop();
    }

    private void Update()
    {
        // Before GameStarted there is no target, so the helicopter stays where the reveal left it.
        if (this.target == null)
        {
            return;
        }
        if (this.game.CurrentState == Game.State.MainMenu)
        {
            // Clearing the target makes Update do nothing until the next GameStarted.
            this.target = null;
            this.rotorFade.Terminate();
            this.rotorSound.Stop();
            this.gameObject.SetActive(false);
            return;
        }
        Vector3 position = this.target.position + this.followOffset;
        if (!this.ChopperAllowed)
        {
            position.y += this.awayHeight;
        }
        // It moves a fraction of the remaining distance each frame: followSpeed 2 at 0.016 s
        // covers 3.2 percent, and Min keeps a long frame from overshooting.
        this.transform.position = Vector3.Lerp(this.transform.position, position, Mathf.Min(1f, this.followSpeed * Time.deltaTime));
    }
}
