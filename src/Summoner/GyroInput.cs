using UnityEngine;

namespace Summoner {
    /// <summary>
    /// The device's motion: each update reports the gyroscope's attitude as a rotation and as pitch,
    /// yaw and roll in degrees, and the acceleration the user gives the device.
    /// </summary>
    public class GyroInput : IInput {
        public event System.Action<Quaternion> RotationEvent;

        public event System.Action<Vector3> PitchYawRollEvent;

        public event System.Action<Vector3> UserAccEvent;

        public void OnInit() {
            Input.gyro.enabled = true;
        }

        public void OnExit() {
            Input.gyro.enabled = false;
        }

        public void OnUpdate() {
            if (!Input.gyro.enabled) {
                return;
            }
            Quaternion attitude = Input.gyro.attitude;
            if (RotationEvent != null) {
                RotationEvent(attitude);
            }
            if (PitchYawRollEvent != null) {
                PitchYawRollEvent(attitude.eulerAngles);
            }
            if (UserAccEvent != null) {
                UserAccEvent(Input.gyro.userAcceleration);
            }
        }
    }
}
