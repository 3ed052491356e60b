using UnityEngine;

public class MarshmallowObject : BuildingObject {
    Vector3[] springLocations;          //Locations of the springs

    void Start() {
        springLocations = new Vector3[transform.childCount];        //Set springLocations to its proper size
        for (int i = 0; i < transform.childCount; i++)
        {
            springLocations[i] = transform.GetChild(i).localPosition;       
        }
        name = "Marshmallow";           //Name it Marshmallow for reference
        for (int i = 0; i < transform.childCount; i++)      //Set the springs to be unactive since the player doesn't see them until placing the object
        {
            transform.GetChild(i).gameObject.SetActive(false);
        }
        
        for (int i = 0; i < transform.childCount; i++)      //Set it so the springs don't collide with each other while hidden
        {
            for (int j = 0; j< transform.childCount; j++)
            {
                Physics.IgnoreCollision(transform.GetChild(i).GetComponent<Collider>(), transform.GetChild(j).GetComponent<Collider>(), true);
            }
        }
        
	}

    void Update() {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).rotation = transform.rotation;        //Keep the springs rotated like the marshmallows
        }
        base.Update();

    }
	
    void MyUpdate()
    {
        
    }

    //Show the springs and disable the marshmallow's collider when it is placed.
    //Move the springs, and make them not collide with each other
    protected override void Place()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            transform.GetChild(i).localPosition = springLocations[i];
        }
        GetComponent<Collider>().enabled = false;
        for (int i = 0; i < transform.childCount; i++)      //Set the springs to be active
        {
            transform.GetChild(i).gameObject.SetActive(true);
        }
        for (int i = 0; i < transform.childCount; i++)      //Set it so the springs don't collide with each other
        {
            for (int j = 0; j < transform.childCount; j++)
            {
                Physics.IgnoreCollision(transform.GetChild(i).GetComponent<BoxCollider>(), transform.GetChild(j).GetComponent<BoxCollider>(), true);
            }
        }
        base.Place();
    }

    void OnMouseDown()      //Reactivate all the springs when selecting the marshmllow
    {
        if (!eventSystem.IsPointerOverGameObject())
        {
            GetComponent<Collider>().enabled = true;
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
            base.OnMouseDown();
        }
    }

    void OnCollisionEnter(Collision other) {        //Stop physics
        if (other.gameObject.tag == "BuildingObject") {
            other.gameObject.GetComponent<Rigidbody>().Sleep();
        }
    }
}
