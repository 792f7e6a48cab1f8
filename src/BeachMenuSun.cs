/*
 * Spins the object about z at TurnSpeed degrees per second and multiplies its starting scale by a
 * glow curve sampled over time.
 */
using UnityEngine;

public class BeachMenuSun : MonoBehaviour
{
	public AnimationCurve GlowCurve;
	public float TurnSpeed = 1.0f;
	public float GlowStrength = 1.0f;
	public float GlowSpeed = 1.0f;
	private Vector3 scale;

	void Start()
	{
		scale = transform.localScale;
	}

	void Update()
	{
		transform.Rotate(0,0,TurnSpeed * Time.deltaTime);
		transform.localScale = scale * GlowCurve.Evaluate(Time.time * GlowSpeed) * GlowStrength;
	}
	
}
