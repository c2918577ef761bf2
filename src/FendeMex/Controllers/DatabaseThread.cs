/*
 * Each JalverixThread hook here writes the same fixed message to the Unity log. QueAction returns
 * false, so TryQueAction reports failure, and constructing an instance logs once through
 * StartThread.
 */
using FendeMex.CoreProtected;
using UnityEngine;

namespace FendeMex.Controllers
{
    public class DatabaseThread : JalverixThread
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
