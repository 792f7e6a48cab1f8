/*
 * Moves the object in local space from a random start velocity that Gravity bends each frame.
 */
using UnityEngine;

/// <summary>
/// 放り出しエフェクト　飛び出したときの移動と、落下速度を徐々に上げる
/// </summary>
public class VelocityEffect : MonoBehaviour
{
	public Vector3 MinVelocity;
	public Vector3 MaxVelocity;
	public float Gravity;
	private Transform _transform;
	
	private Vector3 velocity;
	
	void Awake()
	{
		_transform = transform;
	}

	void OnEnable()
	{
		// Each axis draws its own Random.value, so every re-enable picks a new velocity.
		velocity = new Vector3(
			Mathf.Lerp(MinVelocity.x, MaxVelocity.x, Random.value),
			Mathf.Lerp(MinVelocity.y, MaxVelocity.y, Random.value),
			Mathf.Lerp(MinVelocity.z, MaxVelocity.z, Random.value)
		);
	}

	void Update()
	{
		// A negative Gravity makes the object fall.
		velocity += new Vector3(0, Gravity * Time.deltaTime, 0);
		_transform.localPosition += velocity * Time.deltaTime;
	}
}
