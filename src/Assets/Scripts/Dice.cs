using UnityEngine;

public class Dice : BuildingObject
{
    // Start is called before the first frame update
    private void Start()
    {
        this.name = "Dice";
    }
}
