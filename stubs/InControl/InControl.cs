// Stand-in for the InControl input library: one active device; a Unity device reads the engine's
// joystick, as a pad plugged in through the host feeds it.
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{

    public enum InputControlType
    {
        Action1,
        Action2,
        Action3,
        Action4,
        LeftTrigger,
        RightTrigger,
        RightStickX,
        RightStickY,
        ScrollWheel
    }

    public class InputControl
    {
        public float Value { get; private set; }

        public bool IsPressed
        {
            get { return Value != 0f; }
        }

        public void UpdateWithValue(float value)
        {
            Value = value;
        }

        public static implicit operator float(InputControl control)
        {
            return control.Value;
        }
    }

    public class InputDevice
    {
        readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();

        public Vector2 Direction { get; protected set; }

        public float LeftMotor { get; private set; }
        public float RightMotor { get; private set; }

        public InputControl GetControl(InputControlType type)
        {
            InputControl control;
            if (!controls.TryGetValue(type, out control))
            {
                control = new InputControl();
                controls[type] = control;
            }
            return control;
        }

        public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
        public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
        public InputControl Action3 { get { return GetControl(InputControlType.Action3); } }
        public InputControl Action4 { get { return GetControl(InputControlType.Action4); } }
        public InputControl LeftTrigger { get { return GetControl(InputControlType.LeftTrigger); } }
        public InputControl RightTrigger { get { return GetControl(InputControlType.RightTrigger); } }
        public InputControl RightStickX { get { return GetControl(InputControlType.RightStickX); } }
        public InputControl RightStickY { get { return GetControl(InputControlType.RightStickY); } }

        public void Vibrate(float leftMotor, float rightMotor)
        {
            LeftMotor = leftMotor;
            RightMotor = rightMotor;
        }

        internal virtual void Update()
        {
        }
    }

    public class UnityInputDeviceProfile
    {
    }

    public class FPSProfile : UnityInputDeviceProfile
    {
    }

    public class UnityInputDevice : InputDevice
    {
        /// <summary>
        /// The profile is ignored here, and Update reads the engine's fixed Horizontal and Vertical
        /// axes and the first four joystick buttons, while InControl's Unity device takes its axis
        /// and button mappings from the profile.
        /// </summary>
        public UnityInputDevice(UnityInputDeviceProfile profile)
        {
        }

        // The stick and the first four buttons of the engine's joystick.
        internal override void Update()
        {
            Direction = new Vector2(Input.GetAxisRaw("Horizontal"), Input.GetAxisRaw("Vertical"));
            for (int i = 0; i < 4; i++)
            {
                GetControl(InputControlType.Action1 + i).UpdateWithValue(Input.GetKey(KeyCode.JoystickButton0 + i) ? 1f : 0f);
            }
        }
    }

    public static class InputManager
    {
        static InputDevice activeDevice = new InputDevice();

        public static InputDevice ActiveDevice
        {
            get { return activeDevice; }
        }

        // A joystick that the engine reports becomes the active device.
        public static void Setup()
        {
            if (Input.GetJoystickNames().Length > 0)
            {
                activeDevice = new UnityInputDevice(new UnityInputDeviceProfile());
            }
        }

        public static void Update()
        {
            activeDevice.Update();
        }

        public static void AttachDevice(InputDevice device)
        {
            activeDevice = device;
        }
    }
}
