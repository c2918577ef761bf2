/*
 * Quits the application when Escape is pressed while Tab is held.
 */
using UnityEngine;

public class EasyQuit : MonoBehaviour
{
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && Input.GetKey(KeyCode.Tab)) {
            Application.Quit();
        }
    }
}
