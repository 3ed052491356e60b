using UnityEngine;

public class SphereObject : BuildingObject {


	void Start () {
        name = "Sphere";            //Name the sphere for reference
	}
}
