/*
 * Shows or hides a set of menu buttons together, keeping the shown state in a static flag and the
 * most recently started instance in a static field.
 */
using System.Collections.Generic;
using UnityEngine;

public class CanvasButtonController : MonoBehaviour
{
    public static bool displayMenu = true;
    public static CanvasButtonController instance;
    public List<GameObject> buttons;
    void Start() {
        instance = this;
    }

    public void ToggleBuildMenu() {
        displayMenu = !displayMenu;
        if (displayMenu) {
            buttons.ForEach(p => {
                p.SetActive(true);
            });
        }
        else {
            buttons.ForEach(p => {
                p.SetActive(false);
            });
        }
    }
}
