/*
 * Shows one building prefab at a time under this object; N steps forward and M steps back through
 * the list, wrapping at either end.
 */
using System.Collections.Generic;
using UnityEngine;

public class Showcase : MonoBehaviour
{
    public List<GameObject> buildings = new List<GameObject>();
    int iterator = 0;
    GameObject currentBuilding;
    void Start() {
        // The list needs at least one prefab, since index 0 is read without a check.
        currentBuilding = Instantiate(buildings[0], gameObject.transform.position, transform.localRotation);
        currentBuilding.transform.parent = transform;
    }
    void Update() {
        if (Input.GetKeyDown(KeyCode.N)) {
            iterator++;
            // Example with three prefabs: N at index 2 wraps to 0, and M at index 0 wraps to 2.
            if (iterator >= buildings.Count) { iterator = 0; }
            SpawnBuilding();
        }
        else if (Input.GetKeyDown(KeyCode.M)) {
            iterator--;
            if (iterator < 0) { iterator = buildings.Count - 1; }
            SpawnBuilding();
        }
    }

    private void SpawnBuilding() {
        GameObject.Destroy(currentBuilding);
        currentBuilding = Instantiate(buildings[iterator], gameObject.transform.position, transform.localRotation);
        currentBuilding.transform.parent = transform;
    }
}
