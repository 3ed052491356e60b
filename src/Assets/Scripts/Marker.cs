using UnityEngine;

public class Marker : BuildingObject {
    Material[] materials;           //Array of materials for the marker

    void Start () {
        name = "Marker";            //Name it Marker for reference
        materials = new Material[transform.childCount];
	}
}
