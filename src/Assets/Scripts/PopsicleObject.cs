using UnityEngine;

public class PopsicleObject : BuildingObject {


	void Start () {
        name = "PopsicleStick";         //Name the popsicle for reference
	}
}
