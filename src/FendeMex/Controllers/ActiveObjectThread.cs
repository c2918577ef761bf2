/*
 * Implements the JalverixThread hooks by writing one fixed message to the Unity log in each.
 * QueAction returns false, so TryQueAction never reports success for this type, and StartThread's
 * message appears as soon as an instance is constructed.
 */
using FendeMex.CoreProtected;
using UnityEngine;

namespace FendeMex.Controllers
{
    public class ActiveObjectThread : JalverixThread
    {
        public override void StartThread()
        {
            Debug.Log("Desired Feature has not been implemented.");
        }

        public override void ThreadUpdate()
        {
            Debug.Log("Desired Feature has not been implemented.");
        }

        public override void EndThread()
        {
            Debug.Log("Desired Feature has not been implemented.");
        }

        protected override bool QueAction(string intendedAction)
        {
            Debug.Log("Desired Feature has not been implemented.");
            return false;
        }
    }
}
