/*
 * Moves and turns the camera only while Fire2 is held. Mouse motion changes yaw and pitch, the
 * movement axes slide it along its own forward and right, and the rotation eases toward the target
 * through SmoothDamp.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CameraControl : MonoBehaviour {

    [HideInInspector]
    public float dstFromTarget;
    [HideInInspector]
    public float targetDst = 20;
    [HideInInspector]
    public float zoomSpeed = 5;
    [HideInInspector]
    public float zoomMultiplier = 8f;
    [HideInInspector]
    public float mouseSensitivity = 5;
    [HideInInspector]
    public float rotationSmoothTime = .12f;
    float yaw;
    float pitch;
    Camera cam;
    Vector3 rotationSmoothVelocity;
    Vector3 currentRotation;
    bool isResetting;
    // Start is called before the first frame update
    void Start() {

    }

    // Update is called once per frame
    void Update() {
        if (Input.GetButton("Fire2"))
            ControlCamera();
    }
    /// <summary>
    /// Forces pitch, yaw and position to zero every frame until the summed frame times exceed 1,
    /// with isResetting true for that span.
    /// </summary>
    IEnumerator ResetCamRotation() {
        isResetting = true;
        for (float i = 0; i <= 1; i += Time.deltaTime) {
            pitch = 0;
            yaw = 0;
            transform.position = Vector3.zero;
            yield return null;
        }
        isResetting = false;
    }
    void ControlCamera() {
        yaw += Input.GetAxis("Mouse X") * mouseSensitivity;
        pitch -= Input.GetAxis("Mouse Y") * mouseSensitivity;
        // Pitch stays within ±10 degrees, while yaw is unbounded and keeps accumulating.
        pitch = Mathf.Clamp(pitch, -10, 10);
        // Moves at 5 units per second along the camera's own axes, so any pitch tilts the motion
        // as well.
        transform.position += (transform.forward * Input.GetAxis("Vertical") + transform.right * Input.GetAxis("Horizontal")) * Time.deltaTime * 5f;

        Vector3 targetRotation = new Vector3(pitch, yaw);
        // currentRotation and rotationSmoothVelocity persist between calls, so easing resumes from
        // where it stopped when the button was released.
        currentRotation = Vector3.SmoothDamp(currentRotation, targetRotation, ref rotationSmoothVelocity, rotationSmoothTime);
        transform.eulerAngles = currentRotation;
    }
}
