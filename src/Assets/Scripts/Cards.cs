/*
 * Building object named Cards whose Place override releases it under gravity with its active
 * constraints, stops its motion, and clears selection and offset.
 */
using UnityEngine;

public class Cards : BuildingObject
{
    // Start is called before the first frame update
    private void Start()
    {
        this.name = "Cards";
    }
    protected override void Place()
    {
        selected = false;
        m_rigidBody.constraints = activeConstraint;       
        m_rigidBody.velocity = Vector3.zero;
        m_rigidBody.useGravity = true;
        BuildingControl.bc.objectSelected = false;
        offset = Vector3.zero;
    }
}
