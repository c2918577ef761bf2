/*
 * Turns this object to face the target every physics step.
 */
using UnityEngine;

public class CameraLookAt : MonoBehaviour
{
    public GameObject target;

    void FixedUpdate(){
        transform.LookAt(target.transform);
    }
}
