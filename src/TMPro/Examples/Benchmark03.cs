/*
 * Spawns a set number of yellow @ labels at the world origin on start, either as TextMeshPro
 * objects or as legacy TextMesh objects drawn with a supplied font, so the cost of the two text
 * systems can be compared.
 */
using UnityEngine;
using TMPro;

namespace TMPro.Examples
{
    public class Benchmark03 : MonoBehaviour
    {
        /// <summary>
        /// 0 selects the TextMeshPro path; any other value selects the legacy TextMesh path.
        /// </summary>
        public int SpawnType;
        public int NumberOfNPC = 12;
        public Font TheFont;


        void Awake()
        {
            
        }


        void Start()
        {
            // Every object is placed at the same point, so all the copies overlap.
            for (int i = 0; i < NumberOfNPC; i++)
            {           
                if (SpawnType == 0)
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);
                    TextMeshPro textMeshComponent = go.AddComponent<TextMeshPro>();
                    textMeshComponent.alignment = TextAlignmentOptions.Center;
                    textMeshComponent.fontSize = 96;
                    textMeshComponent.text = "@";
                    textMeshComponent.color = new Color32(255, 255, 0, 255);
                }
                else
                {
                    GameObject go = new GameObject();
                    go.transform.position = new Vector3(0, 0, 0);
                    TextMesh textMeshComponend = go.gameObject.AddComponent<TextMesh>();
                    // The legacy path reads the Renderer that is on the object after AddComponent
                    // and gives it the font's material, so TheFont must be assigned before Start
                    // runs.
                    textMeshComponend.GetComponent<Renderer>().sharedMaterial = TheFont.material;
                    textMeshComponend.font = TheFont;
                    textMeshComponend.anchor = TextAnchor.MiddleCenter;
                    textMeshComponend.fontSize = 96;
                    textMeshComponend.color = new Color32(255, 255, 0, 255);
                    textMeshComponend.text = "@";
                }

            }
        }
    }
}
