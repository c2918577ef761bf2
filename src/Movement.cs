/*
 * Flies the object it sits on: physics steps move it toward or away from target and sideTarget,
 * turn it about y, raise or lower it, and hold it distanceCutoff above ground found by a downward
 * raycast. Update only flips the hover and quarter-speed toggles, because key presses are read per
 * frame.
 */
using UnityEngine;

public class Movement : MonoBehaviour
{
    public GameObject target;
    public GameObject sideTarget;
    public GameObject downTarget;
    public bool quarterSpeed;

    public bool hovering;
    public bool alwaysHover;
    public float distanceCutoff = 3;

    public float speed = 10;
    public float turnSpeed = 1;


    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.U))
        {
            alwaysHover = !alwaysHover;
        }
        if(Input.GetKeyDown(KeyCode.BackQuote))
        {
            quarterSpeed = !quarterSpeed;
        }
    }

    /// <summary>
    /// Each fixed step moves up to newSpeed units; a negative limit in MoveTowards pushes away from
    /// the target, so S and A reverse W and D. Example: speed 10 with quarterSpeed gives 2.5 units
    /// per step.
    /// </summary>
    private void FixedUpdate()
    {
        RaycastHit hit;
        // The result is used below even when nothing is hit; hit.collider is null then, and
        // both height checks test for that.
        Physics.Raycast(gameObject.transform.position, Vector3.down, out hit);
        Debug.DrawLine(transform.position, hit.point);

        float newSpeed = speed;

        if (quarterSpeed)
        {
            newSpeed = newSpeed / 4f;
        }

        if (Input.GetKey(KeyCode.W))
        {
            transform.position = Vector3.MoveTowards(transform.position, target.transform.position, newSpeed);
        }
        else if(Input.GetKey(KeyCode.S))
        {
            transform.position = Vector3.MoveTowards(transform.position, target.transform.position, -newSpeed);
        }

        if(Input.GetKey(KeyCode.D))
        {
            transform.position = Vector3.MoveTowards(transform.position, sideTarget.transform.position, newSpeed);
        }
        else if(Input.GetKey(KeyCode.A))
        {
            transform.position = Vector3.MoveTowards(transform.position, sideTarget.transform.position, -newSpeed);
        }

        if(Input.GetKey(KeyCode.E))
        {
            // The goal is turnSpeed degrees past the current yaw with turnSpeed as the limit, so
            // each step turns exactly turnSpeed degrees.
            transform.localEulerAngles = Vector3.MoveTowards(transform.localEulerAngles, new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y + turnSpeed, transform.localEulerAngles.z), turnSpeed);
        }
        else if (Input.GetKey(KeyCode.Q))
        {
            transform.localEulerAngles = Vector3.MoveTowards(transform.localEulerAngles, new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y - turnSpeed, transform.localEulerAngles.z), turnSpeed);
        }

        if(Input.GetKey(KeyCode.Space))
        {
            hovering = false;
            transform.position = new Vector3(transform.position.x, transform.position.y + newSpeed, transform.position.z);
        }
        else if((hit.collider != null && hit.distance > distanceCutoff + 0.1) || hit.collider == null)
        {
            if(Input.GetKey(KeyCode.LeftShift))
            {
                transform.position = new Vector3(transform.position.x, transform.position.y - newSpeed, transform.position.z);
            }
        }
        if(hit.collider != null)
        {
            // Within distanceCutoff + 0.05 of the ground, or always with alwaysHover, the height
            // is pulled to hit.point.y + distanceCutoff by up to the full speed, ignoring
            // quarterSpeed; holding Space overrides it.
            if (hit.distance <= distanceCutoff + 0.05 || alwaysHover)
            {
                if(!Input.GetKey(KeyCode.Space))
                {
                    hovering = true;
                    transform.position = Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, hit.point.y + distanceCutoff, transform.position.z), speed);
                }
            }
        }
    }
}
