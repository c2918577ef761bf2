using UnityEngine;

namespace FendeMex.Controllers
{
    /// <summary>
    /// The hooks besides StartThread only log, as the other controllers' do. QueAction returns
    /// false, so TryQueAction never succeeds.
    /// </summary>
    public partial class CoreThread
    {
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
