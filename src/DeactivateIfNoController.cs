/*
 * Hides its game object whenever no joystick is present, checking both when it is enabled and when
 * it starts.
 */
using UnityEngine;

public class DeactivateIfNoController : MonoBehaviour {
    private void OnEnable()
    {
        if (!ControllerInputManager.Instance.IsJoystickPresent)
        {
            gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        if (!ControllerInputManager.Instance.IsJoystickPresent)
        {
            gameObject.SetActive(false);
        }
    }
	
}
