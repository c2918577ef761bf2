/*
 * Spins this object around its y axis at a steady rate, using the same keypad controls as
 * XRotator: Enter toggles, plus steps forward and minus steps back.
 */
using UnityEngine;

public class YRotator : MonoBehaviour
{
    public GameObject target;
    public float rotateSpeed = 0.05f;
    public float currentYRotation = 0f;
    public bool selfRotating = true;

    void Update() {
        if (Input.GetKeyDown(KeyCode.KeypadEnter)) {
            selfRotating = !selfRotating;
        }
    }

    void FixedUpdate()
    {
        if (Input.GetKey(KeyCode.KeypadPlus) || Input.GetKey(KeyCode.KeypadMinus)) {
            selfRotating = false;
        }
        if (selfRotating || Input.GetKey(KeyCode.KeypadPlus)) {
            currentYRotation += rotateSpeed;
        }
        else if (Input.GetKey(KeyCode.KeypadMinus)) {
            // Backward steps are 1.5 times the forward rate; dropping below 0 jumps to 359 rather
            // than to 360 minus the overshoot.
            currentYRotation -= rotateSpeed * 1.5f;
            if (currentYRotation < 0) {
                currentYRotation = 359;
            }
        }
        if (currentYRotation >= 360) {
            currentYRotation = 0;
        }
        transform.localEulerAngles = new Vector3(0, currentYRotation, 0);
    }
}
