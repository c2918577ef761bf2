using UnityEngine;
using FendeMex.Controllers;

public class BasicStarter : MonoBehaviour
{
    /// <summary>
    /// The CoreThread base constructor calls StartThread immediately.
    /// </summary>
    void Start()
    {
        //All "Core" things should be located in the CoreThread.
        new CoreThread();
    }
}
