/*
 * Hooks its Button so that a click sets Builder's chosen prefab to this building and toggles the
 * build menu. Builder's Update then shows the preview.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class BuildingButton : MonoBehaviour
{
    public GameObject building;

    private void Start()
    {
        Button b = gameObject.GetComponent<Button>();
        b.onClick.AddListener(ChangeBuildings);
    }

    private void ChangeBuildings()
    {
        Builder.buildingToSpawn = building;
        CanvasButtonController.instance.ToggleBuildMenu();
    }
}
