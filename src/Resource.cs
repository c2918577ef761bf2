/*
 * Holds a named resource with an amount and a list of positions. The constructor adds the amount
 * to zero and records one location.
 */
using System.Collections.Generic;
using UnityEngine;

public class Resource
{
    public string resourceName;
    public int availableAmount;
    public List<Vector3> locations = new List<Vector3> { };

    public Resource(string name, int amount, Vector3 location)
    {
        resourceName = name;
        availableAmount += amount;
        locations.Add(location);
    }
}
