/*
 * Drives a day-night cycle by pitching this light around x, keeping a moon light opposite it and
 * fading each light's intensity by angle band. The cycle runs by itself until keypad Enter toggles
 * it, and holding keypad plus or minus steps it by hand and turns self-rotation off until Enter is
 * pressed.
 */
using UnityEngine;

public class XRotator : MonoBehaviour
{
    public float rotateSpeed = 0.05f;
    public float currentXRotation = 0f;
    public bool selfRotating = true;
    public Light light;
    public Light moon;

    void Start() {
        light = gameObject.GetComponent<Light>();
    }
    void Update() {
        // Key presses are read in Update because GetKeyDown is true only in the frame of the
        // press, which a physics step could miss.
        if (Input.GetKeyDown(KeyCode.KeypadEnter)) {
            selfRotating = !selfRotating;
        }
    }

    void FixedUpdate() {
        if (Input.GetKey(KeyCode.KeypadPlus) || Input.GetKey(KeyCode.KeypadMinus)) {
            selfRotating = false;
        }
        if (selfRotating || Input.GetKey(KeyCode.KeypadPlus)) {
            // Past 180 degrees the angle grows three times as fast: at the default 0.05, the first
            // half takes 3600 steps and the second half 1200.
            if (currentXRotation < 180) {
                currentXRotation += rotateSpeed;
            }
            else {
                currentXRotation += rotateSpeed * 3;
            }

        }
        else if (Input.GetKey(KeyCode.KeypadMinus)) {
            currentXRotation -= rotateSpeed;
            if (currentXRotation < 0) {
                currentXRotation = 359;
            }
        }
        //if Over 350ish fade in moon, if greater than 350ish fade out Moon.     While under 360ish do the same for the sun
        //decrease sun light
        if (currentXRotation > 170 && currentXRotation < 180) {
            if (light.intensity > 0) {
                light.intensity -= .01f;
            }
        } 
        //increase moonlight
        else if (currentXRotation > 180 && currentXRotation < 340) {
            if (moon.intensity < .25f) {
                moon.intensity += .01f;
            }
        }
        //decrease moonlight
        else if (currentXRotation > 340 && currentXRotation < 350) {
            if (moon.intensity > 0) {
                moon.intensity -= .01f;
            }
        }
        else if (currentXRotation > 350 && light.intensity < 1) {
            // Three times the fade-out step, as the sun moves three times as fast here.
            light.intensity = Mathf.Clamp(light.intensity + .03f, 0, 1);
        }

        if (currentXRotation >= 360) {
            currentXRotation = 0;
        }
        // The moon is pitched 180 degrees from the sun, so it rises as the sun sets.
        transform.localEulerAngles = new Vector3(currentXRotation, -45f, 0);
        moon.transform.localEulerAngles = new Vector3(currentXRotation + 180, -45f, 0);
        if (moon.transform.localEulerAngles.x > 360) {
            moon.transform.localEulerAngles = new Vector3(currentXRotation - 360, -45f, 0);
        }
    }
}
