/*
 * Runs the building placement and demolition loop and tracks the player's funds. Input code sets
 * static one-frame triggers (grab, rotate, scale, place, destroy, cycle) and flips mode flags.
 * Each frame, Update reads these together with one mouse raycast, then resets every trigger at the
 * end so each press acts once. In build mode it keeps a tinted preview of buildingToSpawn under
 * the cursor and snaps its transform; on placement it charges the cost and leaves the object in
 * the scene. In destruct mode it tints the hovered object and destroys its parent on click, while
 * a coroutine pays out every 30 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Builder : MonoBehaviour
{
    /// <summary>
    /// Starting funds. This class reads and writes them only through Money.
    /// </summary>
    private static double money = 5000;
    [SerializeField] private TextMeshProUGUI currentFunds;
    [SerializeField] private TextMeshProUGUI currentCost;
    [SerializeField] private TextMeshProUGUI currentPayout;
    /// <summary>
    /// Global resource pool. Building.CanBuild approves a building's resource only when an entry
    /// with the same name is in this list.
    /// </summary>
    public static List<Resource> resources = new List<Resource> {
        new Resource("Sandstone", 100, new Vector3(0,0,0))
    };
    /// <summary>
    /// Buildings add themselves in Start and remove themselves in OnDestroy. Payout sums the value
    /// of whatever is listed here.
    /// </summary>
    public static List<Building> buildings = new List<Building> {
    };
    /// <summary>
    /// Building component of the current preview. It is null when there is no preview, and then the
    /// cost label is blanked.
    /// </summary>
    private static Building currentBuildingScript;

    public static double Money {
        get => money;
        // Rounds on every write, e.g. 5000 - 12.3456 stores 4987.65.
        set => money = Math.Round(value, 2);
    }

    /// <summary>
    /// Prefab the player has chosen. The preview is rebuilt whenever its name differs from this
    /// prefab's name.
    /// </summary>
    public static GameObject buildingToSpawn;
    /// <summary>
    /// Preview instance following the cursor. Placement sets it to null, which leaves the placed
    /// object in the scene, and a fresh preview is made on the next frame.
    /// </summary>
    public static GameObject currentBuilding;
    private static MeshCollider currentBuildingCollider;
    private static MeshRenderer previousObjectRenderer;

    public Material selectionMaterial;
    public Material errorMaterial;
    /// <summary>
    /// Real materials of the preview or of the object hovered in destruct mode. They are restored
    /// when the preview is placed or the hover moves on.
    /// </summary>
    private Material[] actualMaterials;

    /// <summary>
    /// When true, the next preview takes previousEuler and previousScale, so rotation and scale
    /// carry over from the last placed, grabbed or cycled building.
    /// </summary>
    private static bool objectJustInstantiated = false;
    private static Vector3 previousEuler;
    private static Vector3 previousScale;
    public static bool inDestructMode = false;

    private static GameObject previousObjectToDelete;


    //Cursors
    private static bool snapping = true;
    /// <summary>
    /// Per-axis mode. When it is on and full snapping is off, snappingPos, snappingRot and
    /// snappingScale each decide separately whether that transform snaps.
    /// </summary>
    public static bool snapDiscretely = false;
    private static bool snappingPos = true;
    private static bool snappingRot = true;
    private static bool snappingScale = true;

    //Triggers
    private static bool grabMiddle = false;
    /// <summary>
    /// These triggers are set by the static Trigger and Toggle methods and are reset at the end of
    /// every Update, so each one lasts a single frame.
    /// </summary>
    private static bool rotate = false;
    private static bool scaleUp = false;
    private static bool scaleDown = false;
    private static bool placeBuilding = false;
    private static bool destroyBuilding = false;
    private static bool cycleBuilding = false;

    private void Start()
    {
        currentPayout.text = String.Empty;
        StartCoroutine(Payout());
    }

    private void Update()
    {
        currentFunds.text = "$" + Money;
        if (currentBuildingScript != null) {
            currentCost.text = "- $" + Math.Round(currentBuildingScript.cost, 2);
        }
        else {
            currentCost.text = string.Empty;
        }

        // One raycast from the mouse serves hover, grab and preview positioning this frame. On a
        // miss, hit.collider is null.
        RaycastHit hit;
        var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        Physics.Raycast(ray, out hit);

        // Middle click with no preview copies the hovered building's prefab along with its
        // parent's rotation and scale. The preview itself is built further down this frame if
        // build mode applies.
        if (grabMiddle && currentBuilding == null)
        {
            // The tagged collider sits on a child, while the Building component is read from its
            // parent.
            if (hit.collider != null && hit.collider.tag == "Building")
            {
                buildingToSpawn = hit.collider.gameObject.transform.parent.gameObject.GetComponent<Building>().buildingPrefab;
                previousEuler = hit.collider.gameObject.transform.parent.localEulerAngles;
                previousScale = hit.collider.gameObject.transform.parent.localScale;
                objectJustInstantiated = true;
            }
        }

        // Puts the hovered object's saved materials back every frame, before the tint below can
        // reapply the error look. Outside destruct mode the hover reference is then dropped.
        if (actualMaterials != null && previousObjectToDelete != null)
        {
            previousObjectToDelete.GetComponentInChildren<MeshRenderer>().materials = actualMaterials;
            if (inDestructMode == false)
            {
                previousObjectToDelete = null;
            }
        }

        if (inDestructMode)
        {
            if (hit.collider != null)
            {
                // When the hover moves to a new object that is not ground, that object's materials
                // are saved. The error tint is applied only on a later frame in which the same
                // object is still hovered.
                if (previousObjectToDelete != hit.collider.gameObject)
                {
                    if (hit.collider.tag != "Ground")
                    {
                        previousObjectToDelete = hit.collider.gameObject;
                        previousObjectRenderer = hit.collider.gameObject.GetComponentInChildren<MeshRenderer>();
                        actualMaterials = previousObjectRenderer.materials;
                    }
                }
                else
                {
                    previousObjectRenderer.materials = new Material[] { errorMaterial, errorMaterial, errorMaterial, errorMaterial };
                }
            }

            // A click destroys the collider's parent. If that parent holds a Building, its
            // OnDestroy removes it from buildings.
            if (destroyBuilding && hit.collider != null && hit.collider.gameObject == previousObjectToDelete)
            {
                Destroy(hit.collider.gameObject.transform.parent.gameObject);
            }
        }
        else if (buildingToSpawn != null && !CanvasButtonController.displayMenu)
        {
            // Cycling swaps to the preview's buildingCyle prefab and carries the preview's
            // rotation and scale over to the new one.
            if (cycleBuilding && currentBuildingScript != null && currentBuildingScript.buildingCyle != null)
            {
                buildingToSpawn = currentBuildingScript.buildingCyle;
                previousScale = currentBuilding.transform.localScale;
                previousEuler = currentBuilding.transform.localEulerAngles;
                objectJustInstantiated = true;
            }
            
            // An empty placeholder object makes the name comparison below differ, so a real
            // preview gets instantiated.
            if (currentBuilding == null)
            {
                currentBuilding = new GameObject();
            }

            if (currentBuilding.name != buildingToSpawn.name)
            {
                if (currentBuilding != null)
                {
                    Destroy(currentBuilding);
                }

                // The name is overwritten with the prefab's name below because Instantiate appends
                // "(Clone)". Without that, the comparison above would rebuild the preview every
                // frame.
                currentBuilding = Instantiate(buildingToSpawn, hit.point, Quaternion.identity);
                currentBuildingScript = currentBuilding.GetComponent<Building>();

                if (objectJustInstantiated)
                {
                    currentBuilding.transform.localEulerAngles = previousEuler;
                    currentBuilding.transform.localScale = previousScale;
                    currentBuildingScript = currentBuilding.GetComponent<Building>();
                    objectJustInstantiated = false;
                }

                // The prefab's real materials are saved before tinting so that placement can
                // restore them.
                MeshRenderer meshRenderer = currentBuilding.GetComponentInChildren<MeshRenderer>();
                actualMaterials = meshRenderer.materials;
                meshRenderer.materials = new Material[] { selectionMaterial, selectionMaterial, selectionMaterial, selectionMaterial };

                currentBuilding.name = buildingToSpawn.name;
                currentBuildingCollider = currentBuilding.GetComponentInChildren<MeshCollider>();
            }

            // Shows the error tint when the cursor misses or CanBuild fails (an unknown resource,
            // or a cost above Money). Otherwise it shows the selection tint.
            if (hit.collider == null || !currentBuildingScript.CanBuild())
            {
                currentBuilding.GetComponentInChildren<MeshRenderer>().materials = new Material[] { errorMaterial, errorMaterial, errorMaterial,  errorMaterial};
            }
            else
            {
                currentBuilding.GetComponentInChildren<MeshRenderer>().materials = new Material[] { selectionMaterial, selectionMaterial, selectionMaterial, selectionMaterial };
            }

            // Disabling the preview's collider keeps the mouse raycast from hitting the preview
            // itself.
            if (currentBuildingCollider != null)
            {
                currentBuildingCollider.enabled = false;
            }


            // Position snap truncates x and z toward zero and then adds each one's remainder mod
            // 2, so both land on even values. For example, x 5.7 becomes 5 and then 6, x 4.3
            // becomes 4 and stays 4, and x -5.7 becomes -5 and then -6; y follows the hit exactly.
            if (snapping || (snapDiscretely && snappingPos))
            {
                currentBuilding.transform.position = new Vector3((int)hit.point.x, hit.point.y, (int)hit.point.z);

                float xOffset = currentBuilding.transform.position.x % 2;
                float zOffset = currentBuilding.transform.position.z % 2;
                currentBuilding.transform.position += new Vector3(xOffset, 0, zOffset);
            }
            else
            {
                currentBuilding.transform.position = hit.point;
            }

            // Snapped rotation truncates y/90, adds one step and multiplies back, e.g. 95° becomes
            // 1, then 2, then 180°. A step past 4 wraps to 0.
            if (rotate == true && (snapping || (snapDiscretely && snappingRot)))
            {
                float newRotation = currentBuilding.transform.localEulerAngles.y / 90;
                newRotation = (int)newRotation;
                newRotation += 1;

                if (newRotation > 4)
                {
                    newRotation = 0;
                }

                newRotation = newRotation * 90;
                currentBuilding.transform.localEulerAngles = new Vector3(currentBuilding.transform.localEulerAngles.x, newRotation, currentBuilding.transform.localEulerAngles.z);
            }
            else if (rotate && !snapping)
            {
                // Free rotation turns one degree per trigger. It also runs in per-axis mode with
                // rotation snapping off, since full snapping is false there.
                currentBuilding.transform.localEulerAngles += new Vector3(0, 1, 0);
            }
            

            // Snapped scaling rounds each axis to one decimal and then steps by 0.2, while free
            // scaling steps by 0.01. If both triggers are set in one frame, scale-up wins.
            if (snapping || (snapDiscretely && snappingScale))
            {
                if (scaleUp == true)
                {
                    Scale(.2f, true);
                }
                else if (scaleDown == true)
                {
                    Scale(-.2f, true);
                }
            }
            else
            {
                if (scaleUp == true)
                {
                    Scale(.01f, false);
                }
                else if (scaleDown == true)
                {
                    Scale(-.01f, false);
                }
            }

            // Placement raycasts again, charges the cost, and restores the real materials and the
            // collider. It stores the transform so the next preview starts from it, then drops the
            // preview references so the object stays placed.
            if (placeBuilding && !CanvasButtonController.displayMenu && Physics.Raycast(ray, out hit) && hit.collider != null && currentBuildingScript.CanBuild())
            {
                Money -= currentBuildingScript.cost;
                currentFunds.text = Money.ToString();
                objectJustInstantiated = true;
                MeshRenderer meshRenderer = currentBuilding.GetComponentInChildren<MeshRenderer>();
                meshRenderer.materials = actualMaterials;
                currentBuildingCollider.enabled = true;
                previousEuler = currentBuilding.transform.localEulerAngles;
                previousScale = currentBuilding.transform.localScale;
                currentBuilding = null;
                currentBuildingScript = null;
            }
        }

        // Reached on every path, so an unused trigger does not carry over into the next frame.
        grabMiddle = false;
        rotate = false;
        scaleUp = false;
        scaleDown = false;
        placeBuilding = false;
        destroyBuilding = false;
        cycleBuilding = false;
    }

#region Cursor Functions
    /// <summary>
    /// Flips full snapping and always turns per-axis mode off.
    /// </summary>
    public static void ToggleSnapping()
    {
        snapDiscretely = false;
        snapping = !snapping;
    }

    /// <summary>
    /// "Snapping" flips per-axis mode and turns full snapping off, while "Position", "Rotation" and
    /// "Scale" each flip one axis flag. Any other string changes nothing.
    /// </summary>
    public static void ToggleDiscreteSnapping(string arg)
    {
        if (arg == "Snapping")
        {
            snapping = false;
            snapDiscretely = !snapDiscretely;
        }

        if (arg == "Position")
        {
            snappingPos = !snappingPos;
        }

        if (arg == "Rotation")
        {
            snappingRot = !snappingRot;
        }

        if (arg == "Scale")
        {
            snappingScale = !snappingScale;
        }
    }

    /// <summary>
    /// Leaves destruct mode and destroys the preview but keeps buildingToSpawn. The preview
    /// therefore reappears once the menu is no longer displayed.
    /// </summary>
    public static void MenuOpened()
    {
        inDestructMode = false;
        ClearSelection();
    }

    /// <summary>
    /// Entering destruct mode removes the preview. Leaving it keeps buildingToSpawn, so the preview
    /// is rebuilt on the next frame.
    /// </summary>
    public static void ToggleDestructMode()
    {
        inDestructMode = !inDestructMode;

        if (inDestructMode)
        {
            ClearSelection();
        }
    }

    /// <summary>
    /// Also forgets the chosen prefab, so no preview is rebuilt afterward.
    /// </summary>
    public static void ClearCurrentBuilding()
    {
        ClearSelection();
        buildingToSpawn = null;
    }

    /// <summary>
    /// Unity defers Destroy until the end of the frame, but the references are cleared immediately.
    /// </summary>
    private static void ClearSelection()
    {
        Destroy(currentBuilding);
        currentBuilding = null;
        currentBuildingCollider = null;
        currentBuildingScript = null;
    }
#endregion

#region Trigger Functions

    /// <summary>
    /// Only "Down" and "Up" are recognised, and the flag is consumed by the next Update.
    /// </summary>
    public static void ToggleScale(string arg)
    {
        if (arg == "Down")
        {
            scaleDown = true;
        }
        else if (arg == "Up")
        {
            scaleUp = true;
        }
    }

    public static void ToggleRotate()
    {
        rotate = true;
    }

    public static void TriggerPlacement()
    {
        placeBuilding = true;
    }

    public static void TriggerDestruction()
    { 
        destroyBuilding = true;
    }

    public static void TriggerCycle()
    {
        cycleBuilding = true;
    }

    public static void TriggerGrabMiddle()
    {
        grabMiddle = true;
    }
#endregion

    /// <summary>
    /// Adds factor to each axis. With snap, each axis is first rounded to one decimal, e.g. 1.27
    /// becomes 1.3 and then 1.5 with factor 0.2. Shrinking stops once x is at or below 0.01, and a
    /// result at or below zero is reset to 0.1.
    /// </summary>
    private void Scale(float factor, bool snap = false)
    {
        if (snap)
        {
            currentBuilding.transform.localScale = new Vector3((float)Math.Round(currentBuilding.transform.localScale.x, 1), (float)Math.Round(currentBuilding.transform.localScale.y, 1), (float)Math.Round(currentBuilding.transform.localScale.z, 1));
        }

        if (factor > 0 || currentBuilding.transform.localScale.x > .01f)
        {
            currentBuilding.transform.localScale = new Vector3(currentBuilding.transform.localScale.x + factor, currentBuilding.transform.localScale.y + factor, currentBuilding.transform.localScale.z + factor);
        }

        if (currentBuilding.transform.localScale.x <= 0)
        {
            currentBuilding.transform.localScale = new Vector3(.1f, .1f, .1f);
        }
    }

    /// <summary>
    /// Every 30 seconds this sums the value of all registered buildings, shows the sum through Paid
    /// and adds it to Money. The loop ends once Application.isPlaying is false.
    /// </summary>
    IEnumerator Payout()
    {
        while (Application.isPlaying)
        {
            yield return new WaitForSeconds(30);

            double moneyGained = 0;
            buildings.ForEach(p => moneyGained += p.value);
            StartCoroutine(Paid(moneyGained));
            Money += moneyGained;
        }
    }

    /// <summary>
    /// Shows the amount for three seconds, then blanks the payout label.
    /// </summary>
    IEnumerator Paid(double amount)
    {
        currentPayout.text = "+ $" + amount;
        yield return new WaitForSeconds(3);
        currentPayout.text = String.Empty;
    }
}
