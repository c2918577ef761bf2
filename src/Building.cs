/*
 * Describes a placeable building's cost, payout value and required resources. It keeps
 * Builder.buildings in step with live instances and answers whether a placement can be afforded
 * and supplied.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class Building : MonoBehaviour
{
    public double value;
    public double cost;
    public List<Resource> resources = new List<Resource> { };
    public GameObject buildingCyle;
    public GameObject buildingPrefab;

    private void Start()
    {
        Builder.buildings.Add(this);
    }

    /// <summary>
    /// Counts name matches against the global pool, so an empty resources list passes and only the
    /// cost check remains. For example, a cost of 6000 against Money of 5000 fails.
    /// </summary>
    public bool CanBuild()
    {
        int numOfApprovedResources = 0;

        foreach (Resource resource in this.resources)
        {
            foreach (Resource globalResource in Builder.resources)
            {
                if (resource.resourceName == globalResource.resourceName)
                {
                    numOfApprovedResources += 1;
                }
            }
        }

        return numOfApprovedResources >= this.resources.Count && cost <= Builder.Money;
    }

    private void OnDestroy()
    {
        Builder.buildings.Remove(this);
        Destroy(this.gameObject);
    }
}
