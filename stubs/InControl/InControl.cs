// Stand-in for the InControl input library: one active device whose controls the host or tests set.
using System.Collections.Generic;
using UnityEngine;

namespace InControl {

    public enum InputControlType {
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

    public class InputControl {
        public float Value { get; private set; }

        public bool IsPressed {
            get { return Value != 0f; }
        }

        public void UpdateWithValue(float value) {
            Value = value;
        }

        public static implicit operator float(InputControl control) {
            return control.Value;
        }
    }

    public class InputDevice {
        readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();

        public Vector2 Direction { get; set; }

        public float LeftMotor { get; private set; }
        public float RightMotor { get; private set; }

        public InputControl GetControl(InputControlType type) {
            InputControl control;
            if (!controls.TryGetValue(type, out control)) {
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

        public void Vibrate(float leftMotor, float rightMotor) {
            LeftMotor = leftMotor;
            RightMotor = rightMotor;
        }
    }

    public class UnityInputDeviceProfile {
    }

    public class FPSProfile : UnityInputDeviceProfile {
    }

    public class UnityInputDevice : InputDevice {
        public UnityInputDevice(UnityInputDeviceProfile profile) {
        }
    }

    public static class InputManager {
        static InputDevice activeDevice = new InputDevice();

        // Never null; the host or a test may put its own device here.
        public static InputDevice ActiveDevice {
            get { return activeDevice; }
            set { activeDevice = value ?? new InputDevice(); }
        }

        // Devices are attached by hand headless, so there is nothing to detect.
        public static void Setup() {
        }

        // Control values are set directly, so there is nothing to poll.
        public static void Update() {
        }

        public static void AttachDevice(InputDevice device) {
            ActiveDevice = device;
        }
    }
}
