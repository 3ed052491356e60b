/*
 * Counts down while building pieces rest inside this trigger and shows the end game menu once they
 * have stayed timeRequired seconds with no piece held; the timer restarts only when the trigger
 * empties.
 */
using UnityEngine;
using UnityEngine.UI;

public class FinishLine : MonoBehaviour
{

    //Time needed to stand above the finish line
    public float timeRequired;
    private float timer;

    //How many objects are on top of the finish line
    [SerializeField]
    private int objectsInTrigger;

    //The time of the last physics step that counted down
    private float lastStep;


    //If the player has won the level
    private bool win;

    // Start is called before the first frame update
    void Start()
    {
        timer = timeRequired;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    //If an object is on top of the finish line
    private void OnTriggerEnter(Collider other)
    {
        // Any collider counts here, not only building pieces.
        objectsInTrigger += 1;
    }

    //If an object is on top of the object, stay there
    private void OnTriggerStay(Collider other)
    {
        // OnTriggerStay fires once per touching collider each physics step, so lastStep lets only
        // the first one subtract. Example: timeRequired 3 with a 0.02 step wins after 150 steps.
        if (other.tag == "BuildingObject" && !win && !BuildingControl.bc.objectSelected && lastStep != Time.time)
        {
            lastStep = Time.time;
            timer -= Time.fixedDeltaTime;

            if(timer <= 0)
            {
                win = true;
                timer = timeRequired;

                //Win
                BuildingMenu.bm.ShowEndGameMenu(.32f);
                
            }
            
        }
    }

    //When an object is removed from the finish zone, add time again
    private void OnTriggerExit(Collider other)
    {
        objectsInTrigger -= 1;
        // Holding a piece only pauses the countdown; it restarts once every object has left.
        if (objectsInTrigger == 0)
        {
            timer = timeRequired;
        }
    }
}
