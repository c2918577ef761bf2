/*
 * Keeps one Core component in the scene and gives that one a CoreThread.
 */
using FendeMex.Controllers;
using FendeMex.Interfaces;
using UnityEngine;

namespace FendeMex.CoreProtected
{
    public class Core: Singleton<Core>
    {
        public CoreThread mainCoreThread;

        private void Start()
        {
            // Reading Core.instance may destroy duplicate Core components, so only the component
            // it resolves to builds a thread.
            if (Core.instance == this)//This should prevent an infinite loop. https://answers.unity.com/questions/747385/start-called-multiple-times-and-instances.html
            {
                this.mainCoreThread = new CoreThread();
            }
        }
    }
}
