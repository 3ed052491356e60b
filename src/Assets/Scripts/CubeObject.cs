using UnityEngine;

public class CubeObject : BuildingObject
{
    // Start is called before the first frame update
    void Start()
    {
        this.name = "Cube";
    }
}
