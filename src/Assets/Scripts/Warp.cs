/*
 * Estimates the load each building object carries and breaks the object when that load exceeds
 * strength. Every frame an object casts a ray straight up. If the ray hits an unselected, grounded
 * BuildingObject, the object adds that object's mass plus the weightAbove it last stored, divided
 * by its supporters. Reading that value through GetWeightAbove bumps the upper object's
 * objectsBelow. The upper object turns that count into supporters at the end of its own Update, so
 * the load is split among the objects beneath it using the previous frame's count.
 */
using UnityEngine;

public class Warp : MonoBehaviour {
    private RaycastHit[] hits;			//Raycast that determines weight above
    private int objectsBelow = 1;
    private int supporters = 1;         //Objects below that shared the weight above in the last frame
    public float strength = 300f;       //Breaking point
    [HideInInspector]
    public float weightAbove;			//Weight above
    bool running;


    // Use this for initialization
    void Start () {

	}
	
	// Update is called once per frame
	void Update () {
        Debug.DrawRay(transform.position, new Vector3(0, 1, 0), Color.green);       //Make a ray from the location upward
        RaycastHit hit;
        Physics.Raycast(transform.position, new Vector3(0, 1, 0), out hit);
        if (Calculate(hit) > strength) {            //Calculate and compare to the strength to break
            GetComponent<BuildingObject>().Break();
        }
        // objectsBelow starts at 1 and gains one per reader, so two objects below give supporters
        // 2; an object of mass 2 with weightAbove 6 then adds 2 + 6/2 = 5 to each.
        supporters = Mathf.Max(objectsBelow - 1, 1);
        objectsBelow = 1;           //These lines deal with the recursion of calculating the weight above
	}

    float Calculate(RaycastHit hit) {       //Recursive calling function
        weightAbove = 0;
        // A ray that hits nothing leaves hit.transform null, giving a load of 0.
        if (hit.transform && hit.transform.tag == "BuildingObject") {       //If we hit another object
            if (!hit.transform.GetComponent<BuildingObject>().selected && hit.transform.GetComponent<BuildingObject>().grounded) {      //If it's not selected and on the floor
                weightAbove += hit.transform.GetComponent<Rigidbody>().mass + hit.transform.GetComponent<Warp>().GetWeightAbove()/hit.transform.GetComponent<Warp>().supporters;       //Add its weight
                
            }
        }
        return weightAbove;         //Return total weight
    }

    //Recursive helper function
    public float GetWeightAbove() {
        objectsBelow++;
        return weightAbove;
    }
}
