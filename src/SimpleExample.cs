/*
 * Demonstrates InControl input by spinning, recoloring, moving and vibrating a target object.
 * Start sets up the input manager with one device built from FPSProfile before Update reads it.
 */
using UnityEngine;
using InControl;


public class SimpleExample : MonoBehaviour
{
	public GameObject target;
	private Vector3 targetPosition;

	void Start()
	{
		InputManager.Setup();
		InputManager.AttachDevice( new UnityInputDevice( new FPSProfile() ) );

		targetPosition = target.transform.position;
	}

	void Update()
	{
		// The manager is updated before ActiveDevice is read, so this frame's input is used.
		InputManager.Update();

		var device = InputManager.ActiveDevice;

		// Buttons are checked in order from 1 to 4, so the first pressed one decides the color;
		// with none pressed it turns white.
		if (device.Action1.IsPressed)
			target.renderer.material.color = Color.green;
		else
			if (device.Action2.IsPressed)
				target.renderer.material.color = Color.red;
			else
				if (device.Action3.IsPressed)
					target.renderer.material.color = Color.blue;
				else
					if (device.Action4.IsPressed)
						target.renderer.material.color = Color.yellow;
					else target.renderer.material.color = Color.white;

		// The direction input and the right stick both rotate at up to 500 degrees per second,
		// scaled by axis value.
		target.transform.Rotate( Vector3.down,  500.0f * Time.deltaTime * device.Direction.x, Space.World );
		target.transform.Rotate( Vector3.right, 500.0f * Time.deltaTime * device.Direction.y, Space.World );
		target.transform.Rotate( Vector3.down,  500.0f * Time.deltaTime * device.RightStickX, Space.World );
		target.transform.Rotate( Vector3.right, 500.0f * Time.deltaTime * device.RightStickY, Space.World );

		var v = device.GetControl( InputControlType.ScrollWheel );

		// Scrolling accumulates into a target depth clamped to -10 to 25, which the object
		// approaches at 25 units per second.
		targetPosition.z = Mathf.Clamp( targetPosition.z + v, -10, 25.0f );
		target.transform.position = Vector3.MoveTowards( target.transform.position, targetPosition, Time.deltaTime * 25.0f );

		// Trigger pressure drives the left and right motors.
		InputManager.ActiveDevice.Vibrate( device.LeftTrigger, device.RightTrigger );
	}
}
