/*
 * Maps keyboard and mouse input each frame to Builder's static methods and to the build menu. Most
 * presses set one-frame triggers that Builder's Update consumes, while others flip modes directly.
 */
using UnityEngine;

public class InputManager : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        #region Cursor Input
        if (Input.GetKeyDown(KeyCode.Z))
        {
            Builder.ToggleSnapping();
        }
        if (Input.GetKeyDown(KeyCode.Y))
        {
            Builder.ToggleDiscreteSnapping("Snapping");
        }

        // N, B and M flip position, rotation and scale snapping only while per-axis mode is on.
        if (Builder.snapDiscretely)
        {
            if (Input.GetKeyDown(KeyCode.N))
            {
                Builder.ToggleDiscreteSnapping("Position");
            }
            if (Input.GetKeyDown(KeyCode.B))
            {
                Builder.ToggleDiscreteSnapping("Rotation");
            }
            if (Input.GetKeyDown(KeyCode.M))
            {
                Builder.ToggleDiscreteSnapping("Scale");
            }
        }

        if (Input.GetKeyDown(KeyCode.Tab))
        {
            Builder.MenuOpened();
        }

        // Right click backs out one step at a time. It leaves destruct mode if active; otherwise
        // it drops the preview and chosen prefab; otherwise it closes the open menu; otherwise it
        // clears the selection and opens the menu.
        if (Input.GetMouseButtonDown(1))
        {
            if (Builder.inDestructMode)
            {
                Builder.ToggleDestructMode();
            }
            else if (Builder.currentBuilding != null)
            {
                Builder.ClearCurrentBuilding();
            }
            else if (CanvasButtonController.displayMenu)
            {
                CanvasButtonController.instance.ToggleBuildMenu();
            }
            else
            {
                Builder.MenuOpened();
                CanvasButtonController.instance.ToggleBuildMenu();
            }
        }

        // Cycling is requested only once a prefab is chosen. Builder also requires the preview's
        // buildingCyle to be set.
        if (Input.GetKeyDown(KeyCode.C) && Builder.buildingToSpawn != null)
        {
            Builder.TriggerCycle();
        }

        // Destruct mode can't be toggled while the menu is displayed.
        if (Input.GetKeyDown(KeyCode.H) && CanvasButtonController.displayMenu == false)
        {
            Builder.ToggleDestructMode();
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            Builder.ClearCurrentBuilding();
        }

        if (Input.GetMouseButtonDown(2))
        {
            Builder.TriggerGrabMiddle();
        }

        if (Input.GetKeyDown(KeyCode.R))
        {
            Builder.ToggleRotate();
        }

        if (Input.GetKeyDown(KeyCode.LeftBracket))
        {
            Builder.ToggleScale("Down");
        }

        if (Input.GetKeyDown(KeyCode.RightBracket))
        {
            Builder.ToggleScale("Up");
        }

        // Left click means destroy in destruct mode and place otherwise. Builder still checks the
        // menu, the raycast and CanBuild before placing.
        if (Input.GetMouseButtonDown(0))
        {
            if (Builder.inDestructMode)
            {
                Builder.TriggerDestruction();
            }
            else
            {
                Builder.TriggerPlacement();
            }
        }
        #endregion
    }
}
