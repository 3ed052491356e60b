/*
 * Runs one building round: it tracks how many of each piece the player may still place, spawns a
 * bought piece under the cursor, and each frame measures the tower and counts down to a win while
 * it stays above the goal height. SetObjects loads a level's pieces and must run before Buy, which
 * looks the counts up by piece name; Reset restores those counts and clears the tower. Pieces call
 * back through the static bc instance via RemoveGameObject, DecreaseHappiness and objectSelected,
 * and DecreaseHappiness drives ChangeEnviroment and Lose. The resetting flag blocks buying,
 * happiness loss and a second reset while a reset runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
[System.Serializable]
public class level
{
    public BuildingObject[] objects;
    public int[] amounts;

    public int star1;
    public int star2;
    public int star3;

    public float heightToWin = 3f;
    public BuildingObject goalObject;
}

public class BuildingControl : MonoBehaviour
{
    /// <summary>
    /// Pieces left per level object, keyed by the BuildingObject's name; Buy decrements,
    /// ReturnToBag increments, and SetObjects and ResetCoroutine refill it from the starting lists.
    /// </summary>
    public Dictionary<string, int> amountOfObjects = new Dictionary<string, int>();

    //The material used for invalid object placement

    public Material invalidPlacement;
    //A text indicating that a place is invalid 
    public GameObject invalidPlacementText;

    /// <summary>
    /// Copy of the goal height set by SetObjects; it also caps how high the camera may climb.
    /// </summary>
    float heightToWin = 3f;

   //If an object is selected
   public bool objectSelected;

   //The highest the tower is currently
   public float maxHeight;

   //The line representing the maxheight
   public LineRenderer heightLine;

   //The line representing the height to beat
   public GameObject finishLine;

   //If you won this round of the game
   public bool won;

   /// <summary>
   /// Seconds the tower must stay high enough, all grounded and with nothing held, before Win runs;
   /// timer counts down from this and is set back to it whenever that condition breaks.
   /// </summary>
   public float timeRequired = 3f;

    public float timer;

    //Score text
    public Text scoreText;

    public int score;

    public GameObject timerText;

    //The amount of force to apply when reseting the level
    public int resetForce;

    //A bool indicating if the game is resetting
    private bool resetting;

    /// <summary>
    /// Sum of all starting amounts, so Win can report how many pieces were used.
    /// </summary>
    private int initialAmount;

    //A list of all the possible objects that the player can place down
    private List<BuildingObject> startingAmountOfObjectsKey = new List<BuildingObject>();

    /// <summary>
    /// Starting counts, index-aligned with startingAmountOfObjectsKey, so ResetCoroutine can
    /// rebuild amountOfObjects.
    /// </summary>
    private List<int> startingAmountOfObjectsValue = new List<int>();

    //List of all the building objects placed down
    private List<GameObject> buildingObjects = new List<GameObject>();

    //The player's building material instance
    private GameObject materialInstance;

    //The building material's object instance
    private BuildingObject buildingInstance;

    //For raycasting
    private RaycastHit hit;

    //For camera manipulation
    private float scroll;
    private Vector2 oldMousePosition;
    private Vector2 currentMousePosition;

    //The BuildingControl instance
    public static BuildingControl bc;

    //How happy people are. The lower, the worse
    public float happiness = 1f;

    //The bar representing the happiness
    public Image happinessBar;

    //The amount of pieces are allowed to fall before the happiness is depleted
    [SerializeField]
    private int allowedFallenObjects;
    //The amount off objects that have fallen
    private int fallenObjects;

    //A bool used to check if all the objects are grounded
    private bool allGrounded;

    //The menu that shows when the player has lost
    public GameObject loseMenu;

    /// <summary>
    /// Mouse position from the previous frame while the right button is held, so horizontal panning
    /// follows mouse motion rather than the press point.
    /// </summary>
    private Vector2 oldMousePosHorizontal;

    /// <summary>
    /// The unselected piece with the highest top edge in the last CheckMaxHeight pass, or null when
    /// there is none.
    /// </summary>
    BuildingObject winObject;


    public Material normalCouchMaterial;
    public Material normalWallMaterial;
    public Material normalTableMaterial;
    public Light[] lights;

    public AudioSource backgroundAudioSource;
    public AudioClip backgroundMusic;
    public AudioClip staticNoise;

    private GameManager gm;

    public GameObject table;
    public GameObject couch;
    public GameObject wall;

    public Material slightDirtCouchMaterial;
    public Material slightDirtWallMaterial;
    public Material slightDirtTableMaterial;

    public Material dirtyCouchMaterial;
    public Material dirtyWallMaterial;
    public Material dirtyTableMaterial;


    //Method to set all the objects, used to create levels
    public void SetObjects(BuildingObject[] objects, int[] amounts, float height)
    {

        // New collections on each call, so loading a level drops the previous level's pieces and
        // counts.
        startingAmountOfObjectsKey = new List<BuildingObject>();
        startingAmountOfObjectsValue = new List<int>();
        amountOfObjects = new Dictionary<string, int>();

        initialAmount = 0;
        
        //Level objects
        foreach (BuildingObject b in objects)
        {
            startingAmountOfObjectsKey.Add(b);
        }
        //Level amounts
        foreach (int s in amounts)
        {
           startingAmountOfObjectsValue.Add(s);
        }

        // Walks the key list, so amounts needs at least as many entries as objects, and two
        // objects with the same name make Dictionary.Add throw. Example: objects {A, B} with
        // amounts {3, 2} gives A:3, B:2 and initialAmount 5.
        for (int i = 0; i < startingAmountOfObjectsKey.Count; i++)
        {
            amountOfObjects.Add(startingAmountOfObjectsKey[i].name, startingAmountOfObjectsValue[i]);
            BuildingMenu.bm.UpdateText(startingAmountOfObjectsKey[i]);
            initialAmount += startingAmountOfObjectsValue[i];
        }

        heightToWin = height;
        // Moves the finish line marker to the goal height on the z -0.5 play plane.
        finishLine.GetComponent<RectTransform>().position = new Vector3(0f, heightToWin, -0.5f);
    }

    //Decrease the happiness, making the player lose sooner if too many objects fall
    public void DecreaseHappiness(bool reset = false)
    {
        // Starting at -1 means the increment below brings the count to 0 and happiness back to 1,
        // provided no reset is running and this is not the free build level.
        if (reset)
        {
            fallenObjects = -1;
        }
        // Falls during a reset are ignored, because ResetCoroutine scatters the pieces on purpose.
        if (!resetting)
        {
            if(gm.currentLevel != gm.freeBuildLevel)
            {
                fallenObjects++;
                // Happiness is 1 minus the share of allowed falls used. Example: with
                // allowedFallenObjects 3 it is 2/3 after one fall, 1/3 after two and 0 after
                // three, which calls Lose; Lose runs only when the value is exactly 0.
                happiness = ((float)fallenObjects / (float)allowedFallenObjects);
                happiness = 1f - happiness;
                happinessBar.fillAmount = happiness;
                if (happiness == 0f)
                {
                    Lose();
                }
                ChangeEnviroment(happinessBar.fillAmount);
            }
            else
            {
                // On the free build level the bar always stays full.
                happiness = 1f;
                happinessBar.fillAmount = happiness;
            }
           
            
        }
    }

    /// <summary>
    /// Picks one of four looks by matching the value to 1, 2/3, 1/3 or 0. Any other value matches
    /// no branch and leaves lights, music and materials as they were, so the steps line up with
    /// DecreaseHappiness when allowedFallenObjects is 3. The lights array needs at least three
    /// entries.
    /// </summary>
    public void ChangeEnviroment(float happiness)
    {
        //Full happiness
        if (Mathf.Approximately(happiness, 1f))
        {
            lights[0].intensity = 0.6f;
            lights[1].intensity = 0.6f;
            lights[2].intensity = 1.14f;

            backgroundAudioSource.pitch = 1f;

            // Switches back from the static clip but starts playback only if nothing is playing,
            // so a full-happiness call in the middle of the song does not restart the music.
            backgroundAudioSource.clip = backgroundMusic;
            if (!backgroundAudioSource.isPlaying)
            {
                backgroundAudioSource.Play();
            }

            couch.GetComponent<Renderer>().material = normalCouchMaterial;
            table.GetComponent<Renderer>().material = normalTableMaterial;
            wall.GetComponent<Renderer>().material = normalWallMaterial;

        }
        //2/3 Happiness
        else if(Mathf.Approximately(happiness, 0.6666666f))
        {
            lights[0].intensity = 0.4f;
            lights[1].intensity = 0.4f;
            lights[2].intensity = 1.14f;

            backgroundAudioSource.pitch = 0.8f;

            couch.GetComponent<Renderer>().material = slightDirtCouchMaterial;
            table.GetComponent<Renderer>().material = slightDirtTableMaterial;
            wall.GetComponent<Renderer>().material = slightDirtWallMaterial;
        }
        //1/3 Happiness
        else if(Mathf.Approximately(happiness, 0.3333333f))
        {
            lights[0].intensity = 0.2f;
            lights[1].intensity = 0.2f;
            lights[2].intensity = 2.82f;

            backgroundAudioSource.pitch = 0.4f;

            couch.GetComponent<Renderer>().material = dirtyCouchMaterial;
            table.GetComponent<Renderer>().material = dirtyTableMaterial;
            wall.GetComponent<Renderer>().material = dirtyWallMaterial;
        }
        //0 Happiness
        else if (Mathf.Approximately(happiness, 0f))
        {
            lights[0].intensity = 0.1f;
            lights[1].intensity = 0.1f;
            lights[2].intensity = 2.82f;


            backgroundAudioSource.pitch = 1f;

            // At zero the music is swapped for the static clip and restarted; materials are left
            // as they were.
            backgroundAudioSource.clip = staticNoise;
            backgroundAudioSource.Play();
        }



    }

    //Method for losing
    void Lose()
    {
        //Enable the lose menu
        loseMenu.SetActive(true);

        //Make sure that the menu disables
        gm.ui.SetActive(false);

    }

    /// <summary>
    /// Called by pieces that break or return to the bag, so CheckMaxHeight stops reading them.
    /// </summary>
    public void RemoveGameObject(GameObject obj)
    {
        buildingObjects.Remove(obj);
    }

        
    void Awake()
    {
        // Keeps the first BuildingControl as the shared bc that pieces reach; later instances
        // leave it unchanged.
        if (bc == null)
        {
            bc = GetComponent<BuildingControl>();
        }
    }

    private void Start()
    {
        timer = timeRequired;

        // Needs an object tagged GM with a GameManager; DecreaseHappiness, Lose, CheckMaxHeight
        // and ResetCoroutine all read gm, which stays null until Start runs.
        gm = GameObject.FindWithTag("GM").GetComponent<GameManager>();

        gm.ui.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // Height and win checks run every frame, even while a piece is dragged, because
        // CheckMaxHeight skips selected pieces itself.
        CheckMaxHeight();

    }

    private void LateUpdate()
    {

       // Camera input is ignored while the instruction canvas is shown.
       if (!GameManager.gm.instructionCanvas.activeSelf)
        {
            MoveCamera();
        }
        
    }

    void RotateCamera()
    {
        if (!objectSelected)
        {
            if (Input.GetMouseButtonDown(1))
            {
                oldMousePosition = Input.mousePosition;
            }
            
        }
        if (Input.GetMouseButton(0) && !objectSelected)
        {
        }
    }

    void MoveCamera()
    {
        // Negative scroll moves the camera forward until z reaches -1.5 and positive scroll moves
        // it back until -5, both at 3 units per second and only while the game UI is active.
        scroll = Input.GetAxis("Mouse ScrollWheel");

        if(scroll < 0)
        {
           
            if(Camera.main.transform.position.z < -1.5f && GameManager.gm.ui.activeSelf)
            {
                 Camera.main.transform.position += Camera.main.transform.forward * Time.deltaTime * 3f;
               
            }
        }

        if(scroll > 0)
        {
            if(Camera.main.transform.position.z > -5f && GameManager.gm.ui.activeSelf)
            {
                Camera.main.transform.position -= Camera.main.transform.forward * Time.deltaTime * 3f;
            }
           
        }

        // The view can only be dragged when no piece is held, so the left button never moves a
        // piece and the camera at once.
        if (!objectSelected && GameManager.gm.ui.activeSelf)
        {
            //Vertical camera movement
            if (Input.GetMouseButtonDown(0))
            {
                oldMousePosition = Input.mousePosition;
            }

            // oldMousePosition is set only on the press, so holding the button above or below that
            // point keeps the camera moving up or down at 5 units per second until release.
            if (Input.GetMouseButton(0))
            {
                currentMousePosition = Input.mousePosition;

                if (Input.mousePosition.y > oldMousePosition.y)
                {
                    Camera.main.transform.position += Camera.main.transform.up * Time.deltaTime * 5f;
                }

                if (Input.mousePosition.y < oldMousePosition.y)
                {
                    Camera.main.transform.position -= Camera.main.transform.up * Time.deltaTime * 5f;
                }
            }

            //Horizontal camera movement
            if (Input.GetMouseButtonDown(1))
            {
                oldMousePosHorizontal = Input.mousePosition;
            }

            if (Input.GetMouseButton(1))
            {
                currentMousePosition = Input.mousePosition;

                // Because oldMousePosHorizontal is refreshed at the end of each frame, the camera
                // pans only while the mouse is moving, and it stops at x ±0.75.
                if (currentMousePosition.x > oldMousePosHorizontal.x)
                {
                    if (Camera.main.transform.position.x < 0.75f)
                    {
                        Camera.main.transform.position += Camera.main.transform.right * Time.deltaTime * 5f;
                    }
                }

                if (currentMousePosition.x < oldMousePosHorizontal.x)
                {
                    if (Camera.main.transform.position.x > -0.75f)
                    {
                        Camera.main.transform.position -= Camera.main.transform.right * Time.deltaTime * 5f;
                    }
                }

                oldMousePosHorizontal = Input.mousePosition;
            }
        }


        if(GameManager.gm.ui.activeSelf)
        {
            // The final clamp keeps the view in the play area: x in [-0.75, 0.75], y from 1.5 to
            // two units above the goal (heightToWin 3 gives 5) and z in [-5, -1.5].
            Vector3 clampPosition = new Vector3(Mathf.Clamp(Camera.main.transform.position.x,-.75f,.75f), Mathf.Clamp(Camera.main.transform.position.y, 1.5f, heightToWin + 2f), Mathf.Clamp(Camera.main.transform.position.z, -5f, -1.5f));
            Camera.main.transform.position = clampPosition;
        }


       
    }

 
    /// <summary>
    /// Spawns one piece of the given prefab under the cursor and hands it to the player to drag.
    /// The count is looked up by the prefab's name, so a prefab that SetObjects never loaded throws
    /// KeyNotFoundException.
    /// </summary>
    public void Buy(GameObject buildingMaterial)
    {
        if (!resetting)
        {
            buildingInstance = buildingMaterial.GetComponent<BuildingObject>();
            if (amountOfObjects[buildingInstance.name] <= 0)
            {
                StartCoroutine(ErrorMessage("You're out of this object!"));
                return;
            }
           
            // Only one piece can be held at a time; while one is selected this call does nothing.
            if (!objectSelected)
            {
                buildingInstance = buildingMaterial.GetComponent<BuildingObject>();

                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                // If the cursor ray hits nothing within 100 units, no piece is spawned and the
                // count is left untouched.
                if (Physics.Raycast(ray, out hit, 100f))
                {
                    materialInstance = Instantiate(buildingMaterial, new Vector3(hit.point.x, hit.point.y, -0.5f), Quaternion.identity);
                    amountOfObjects[buildingInstance.name] -= 1;
                    BuildingMenu.bm.UpdateText(buildingInstance);

                    materialInstance.GetComponent<Collider>().enabled = true;
                    // From here on, buildingInstance is the spawned copy, not the prefab.
                    buildingInstance = materialInstance.GetComponent<BuildingObject>();

                    buildingObjects.Add(materialInstance.gameObject);

                    // Gravity stays off while the piece is held; BuildingObject.Update moves it
                    // toward the cursor and Place turns gravity back on.
                    materialInstance.GetComponent<Rigidbody>().useGravity = false;
                    buildingInstance.selected = true;
                    objectSelected = true;
                }
            }    
        }
    }

    //Reset the bool and set your objects to false
    public void Reset(bool hide = false)
    {
        if (!resetting)
        {
            //Set the happiness to the maximum
            ChangeEnviroment(1f);

            //Disable the loose menu if it's active
            loseMenu.SetActive(false);

            StartCoroutine(ResetCoroutine(hide));
        }
        
        
    }

    public IEnumerator ErrorMessage(string error)
    {
        invalidPlacementText.GetComponent<Text>().text = error;
        invalidPlacementText.SetActive(true);

        yield return new WaitForSeconds(1.5f);

        invalidPlacementText.SetActive(false);
    }

    public void CheckMaxHeight()
    {
        // Recomputed from scratch every frame; with no pieces, maxHeight is 0 and allGrounded
        // stays true.
        maxHeight = 0f;
        allGrounded = true;
        winObject = null;

        for (int i = 0; i < buildingObjects.Count; i++)
        {
            if (!buildingObjects[i].GetComponent<BuildingObject>().grounded)
            {
                allGrounded = false;
            }
            // The held piece does not count toward height, so lifting a piece above the line
            // cannot win.
            if (!buildingObjects[i].GetComponent<BuildingObject>().selected)
            {
                // A piece named Marshmallow is measured by its BoxCollider and other pieces by any
                // Collider; in both cases the top is the centre height plus half the bounds
                // height. Example: y 2.4 with extents 0.3 gives 2.7.
                if (buildingObjects[i].GetComponent<BuildingObject>().name == "Marshmallow")
                {
                    if (maxHeight < (buildingObjects[i].transform.position.y + buildingObjects[i].GetComponent<BoxCollider>().bounds.extents.y))
                    {
                        maxHeight = buildingObjects[i].transform.position.y + buildingObjects[i].GetComponent<BoxCollider>().bounds.extents.y;
                        winObject = buildingObjects[i].GetComponent<BuildingObject>();
                    }
                }
                else
                {
                    if (maxHeight < (buildingObjects[i].transform.position.y + buildingObjects[i].GetComponent<Collider>().bounds.extents.y))
                    {
                        maxHeight = buildingObjects[i].transform.position.y + buildingObjects[i].GetComponent<Collider>().bounds.extents.y;
                        winObject = buildingObjects[i].GetComponent<BuildingObject>();
                    }
                }               
            }
        }
        heightLine.SetPosition(0, new Vector3(-5, maxHeight, -0.5f));
        heightLine.SetPosition(1, new Vector3(5, maxHeight, -0.5f));

        // The countdown needs the tower at or above the goal, no win yet this round, nothing held
        // and every piece grounded; any failure hides and resets the timer. Example: timeRequired
        // 3 shows 3, 2, 1 as truncated seconds, and Win runs on the first frame the timer reaches
        // 0.
        if (maxHeight >= heightToWin && !won & !objectSelected && allGrounded)
        {
            timerText.SetActive(true);

            timerText.GetComponent<Text>().text = ((int)timer).ToString();

            timer -= Time.deltaTime;
            if (timer <= 0)
            {
                timer = timeRequired;
                gm.wonWithGoalObject = false;
                // The piece with the highest top edge is compared by name with the current level's
                // goalObject.
                if(winObject.name == gm.levels[gm.currentLevel].goalObject.name)
                {
                    gm.wonWithGoalObject = true;
                }
                Win();
            }
            
        }
        else
        {
            timerText.SetActive(false);
            timer = timeRequired;
        }

        
    }


    void Win()
    {
        // Score is the number of pieces left over across all types. Example: initialAmount 10 with
        // 4 left calls gm.Win(6) and shows Remaining Blocks: 4.
        score = 0;
        // Setting won stops CheckMaxHeight from counting down again until ResetCoroutine clears
        // it.
        won = true;

        for (int i = 0; i < startingAmountOfObjectsKey.Count; i++)
        {
            score += amountOfObjects[startingAmountOfObjectsKey[i].name];
        }
        //Send to GM the objects remaning
        gm.Win(initialAmount - score);

        scoreText.text = "Remaining Blocks: " + score;

    }

    IEnumerator ResetCoroutine(bool hide)
    {
        // Set first, so Buy, DecreaseHappiness and Reset ignore calls during the one-second
        // clear-out below.
        resetting = true;
        gm.ui.SetActive(true);

        amountOfObjects.Clear();
        for (int i = 0; i < startingAmountOfObjectsKey.Count; i++)
        {
            amountOfObjects.Add(startingAmountOfObjectsKey[i].name, startingAmountOfObjectsValue[i]);
            BuildingMenu.bm.UpdateText(startingAmountOfObjectsKey[i]);
        }

        // With hide set, the counts are still restored but the UI ends up hidden.
        if (hide)
        {
            gm.ui.SetActive(false);
        }


        foreach (GameObject obj in buildingObjects)
        {
            // Pushes every piece away from a point one unit above the origin (radius 10, upward
            // modifier 2), then waits a second so the pieces scatter before they are destroyed.
            obj.GetComponent<Rigidbody>().AddExplosionForce(resetForce, new Vector3(0, 1, 0), 10f, 2f);

        }
        yield return new WaitForSeconds(1f);

        foreach (GameObject obj in buildingObjects)
        {
            Destroy(obj.gameObject);
        }

        won = false;
        score = 0;
        buildingObjects.Clear();
        resetting = false;
    }
}
