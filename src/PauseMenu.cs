/*
 * Tab toggles a static pause flag and shows or hides the buildingPicker canvas to match; instance
 * holds the last started menu.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour {
    public static bool isActive = false;
    public static PauseMenu instance = null;

    public Canvas buildingPicker;



    private void Start()
    {
        instance = this;
    }

    void Update () {
		if(Input.GetKeyDown(KeyCode.Tab))
        {
            UpdateMenuActive(!isActive);
        }	
	}

    public void UpdateMenuActive(bool newActive)
    {
        isActive = newActive;
        buildingPicker.gameObject.SetActive(isActive);
    }
}
