using UnityEngine;

public class LegoGuyObject : BuildingObject {
    Material[] materials;                   //Materials for the Lego Guy
    Material[] invalidMaterials;            //Materials for the Lego Guy when it is invalid

    void Start() {
        name = "LegoGuy";                   //Give Lego the name "LegoGuy" for reference
        materials = GetComponent<MeshRenderer>().materials;         //set the objects' materials as the array
        invalidMaterials = new Material[3] { invalidPlacement, invalidPlacement, invalidPlacement };        //Set the invalid materisla to be a set
    }
}
