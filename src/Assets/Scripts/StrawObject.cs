using UnityEngine;

public class StrawObject : BuildingObject {

	void Start () {
        name = "Straw";             //Name the straws per reference
	}
}
