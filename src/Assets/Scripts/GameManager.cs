/*
 * Drives level flow for a building game: Awake publishes the first instance as the static gm, and
 * Start loads level 0 into BuildingControl and lays out the object buttons that level uses. Button
 * handlers then switch levels, score wins, and restart or leave a level. Each handler pairs
 * BuildingControl calls with camera and drawer animator triggers and with a Menu target followed
 * by switchTo. PlayerPrefs holds two kinds of keys: "Played"+index, which SelectLevel requires to
 * equal 1, and the bare index, which Win sets to the star count earned. A separate set of
 * instruction images is paged through and closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {
    public static GameManager gm;					//Reference to the Game Manager for easy access
    public GameObject camera;						//Reference to the Main Camera
    public GameObject drawer;						//Reference to the UI camera
    public GameObject ui;							//Reference to the Main Canvas 
    public GameObject winUi;						//Reference to the Win Canvas
    public GameObject star1;						//Reference to the first Win star
    public GameObject star2;						//Reference to the second Win star
    public GameObject star3;						//Reference to the third Win star
    public GameObject nextLevelButton;				//Reference to the next level button in the Win Canvas
    /// <summary>
    /// Win treats freeBuildLevel - 1 as a final level and hides the next-level button there, just
    /// as it does on the last entry of levels.
    /// </summary>
    public int freeBuildLevel = 4;					//Adjustable level which is unlocked after all levels have been beaten
    public BuildingControl bc;						//Reference to the universal BuildingControl class for setup
    public level[] levels;							//All the levels
    public GameObject[] buttons;					//All the buttons for the level
    public GameObject instructionCanvas;            //Reference to the instructions in the game
    public GameObject[] intstructions;              //Array of instruction images
    private bool sound = true;					    //boolean used to toggle sound
    /// <summary>
    /// Win adds one penalty point when this is false, which costs one star.
    /// </summary>
    public bool wonWithGoalObject;                  //Determines if the player won while having a goal object part of  the building
    public Image goalObjectImage;                   //UI image for the goal object (used for win)
    private Animator cameraAnim;					//Reference to the camera animator
    private Animator drawerAnim;					//Reference to the drawer animator
    private Menu menu;								//Reference to the menu class
    /// <summary>
    /// Index into levels; DisplayObjects reads the goal object from levels[currentLevel], so
    /// callers set this before displaying a level.
    /// </summary>
    public int currentLevel;						//Level tracker
    /// <summary>
    /// Set by Win; WinToMenu and WinToSettings only advance currentLevel when it is false.
    /// </summary>
    private bool lastLevel;							//Bool that determines if you've beaten the last level
    //Instructions stuff
    private int currentInstruction;					//Current instruction being displayed
    //Soft Win
    private int penalty;							//penalty for getting brownies

    //SOUNDFX
    public AudioSource victorySource;				//Reference to the audio source for the victory sound

    //Star stuff
    public GameObject message1;						//Star 1 message (3 stars)
    public GameObject message2;						//Star 2 message (2 stars)
    public GameObject message3;						//Star 3 message (1 star)

    //Initialize the game manager here because other classes need the reference
    void Awake() {
        // Only the first instance to wake assigns gm; any later GameManager leaves the reference
        // pointing at the first one.
        if (gm == null) {
            //gm gets a reference to the GameManager component
            gm = GetComponent<GameManager>();
        }
    }

    void Start() {
        cameraAnim = camera.GetComponent<Animator>();		//Get reference to the main camera's animator component, camera is set from the inspector
        drawerAnim = drawer.GetComponent<Animator>();		//Same here ^
        menu = drawer.GetComponent<Menu>();					//Get reference to the menu class
        winUi.SetActive(false);								//make the win canvas not active

        // Requires a non-empty levels array and bc to be set; heightToWin is handed to
        // BuildingControl along with the objects and their amounts.
        bc.SetObjects(levels[0].objects, levels[0].amounts, levels[0].heightToWin); //Set up the first level through the BuildingControl class
        //give the buttons the tag "ObjectButton" to retrieve all of them
        buttons = GameObject.FindGameObjectsWithTag("ObjectButton");
        // currentLevel is still 0 here, which DisplayObjects relies on for its goal-object lookup.
        DisplayObjects(levels[0].objects, buttons);   //display the objects through the display function
        //For keeping track if a level has been played, the value in prefs is set to 1 when played
        //freeBuildLevel is unlocked after beating all the levels
        PlayerPrefs.SetInt("Played" + freeBuildLevel.ToString(), 1);
    }

    void Update() {

    }

    //Method to display the objects for the machine; updates the UI.
    void DisplayObjects(BuildingObject[] objects, GameObject[] buttons) {
        // Each shown button is stacked 27 units below the previous one: the first at -106, the
        // second at -133, the third at -160.
        int y = -106;       //y position of the icons for the objects
        ui.SetActive(true);
        //Deactivate all buttons
        foreach (GameObject button in buttons) {
            button.SetActive(false);
        }
        //For every object in the level
        foreach (BuildingObject obj in objects) {
            // A button is matched by name only, as the object's name plus "Button"; objects with
            // no such button show nothing, and buttons appear in the order of the objects array.
            foreach (GameObject button in buttons) {
                //Show the buttons corresponding to the objects in the level
                if (button.name == obj.name + "Button") {
                    if (levels[currentLevel].goalObject != null) {
                        if (obj.name == levels[currentLevel].goalObject.name) {
                            goalObjectImage.sprite = button.GetComponent<Image>().sprite;
                        }
                    }
                    button.SetActive(true);
                    button.transform.localPosition = new Vector3(-30, y, button.transform.position.z);
                    y -= 27;
                }
            }
        }
        // The panel is left hidden; SelectLevel, Begin and WinToNextLevel turn it back on after
        // calling this, while Start leaves it off.
        ui.SetActive(false);
        // Marks the level being displayed as played, so SelectLevel will accept it later.
        PlayerPrefs.SetInt("Played" + currentLevel.ToString(), 1);
    }

    //Method to go select a level, used by buttons in the menu
    public void SelectLevel(int level) {
        // GetInt returns 0 for a missing key, so a level opens only after it was displayed or
        // unlocked by a win.
        if (PlayerPrefs.GetInt("Played" + level.ToString()) == 1) {
            // Set first because DisplayObjects reads currentLevel for the goal object, and ui is
            // re-shown afterwards because DisplayObjects ends by hiding it.
            currentLevel = level;
            bc.DecreaseHappiness(true);
            bc.Reset(false);
            DisplayObjects(levels[level].objects, buttons);
            ui.SetActive(true);
            bc.SetObjects(levels[level].objects, levels[level].amounts, levels[level].heightToWin);
            cameraAnim.enabled = true;
            cameraAnim.SetTrigger("Start");
            drawerAnim.SetTrigger("close");
            winUi.SetActive(false);
        }
    }

    //Method to go back to the first level, used by the Story button
    public void Begin() {
        // Same steps as SelectLevel for level 0, with no Played check.
        currentLevel = 0;
        bc.DecreaseHappiness(true);
        bc.Reset(false);
        DisplayObjects(levels[0].objects, buttons);
        ui.SetActive(true);
        bc.SetObjects(levels[0].objects, levels[0].amounts, levels[0].heightToWin);
        winUi.SetActive(false);
        cameraAnim.enabled = true;
        cameraAnim.SetTrigger("Start");
        drawerAnim.SetTrigger("close");
    }

    public void Reset() {
        bc.Reset(false);
    }

    public void Win(int used) {
        bc.Reset(true);
        winUi.SetActive(true);      //Bring up the win canvas
        victorySource.Play();       //Play the victory sound

        star1.SetActive(false);
        star2.SetActive(false);
        star3.SetActive(false);
        nextLevelButton.SetActive(true);            //Set the next level button to active, in the last few levels it gets deactivated
        lastLevel = false;

        // Either the last entry of levels or the level just before freeBuildLevel ends the run:
        // there is no next-level button, and lastLevel stops WinToMenu and WinToSettings from
        // advancing.
        if (currentLevel == levels.Length - 1 || currentLevel == freeBuildLevel - 1) {
            nextLevelButton.SetActive(false);
            lastLevel = true;
        }

        // penalty ends between 0 and 3; for example, happiness 0.5 with the goal object used gives
        // 1.
        penalty = 0;            //While they won, but in different ways depending on the brownie point system
        if (bc.happiness < 0.7f) {
            penalty++;          //Loses a star because of low brownie points
        }
        if (bc.happiness < 0.4f) {
            penalty++;          //Loses a star because of low brownie points
        }
        if (!wonWithGoalObject) {
            penalty++;          //Loses a star because they won without putting the goal object
        }

        //Show the stars depending on the score and the penalty
        if (used <= levels[currentLevel].star1 && penalty <= 2) {
            message1.SetActive(false);
            message2.SetActive(false);
            message3.SetActive(true);
            star1.SetActive(true);
            star1.GetComponent<BrowniePoint>().ShowStar();
            PlayerPrefs.SetInt(currentLevel.ToString(), 1);
        }

        if (used <= levels[currentLevel].star2 && penalty <= 1) {
            message1.SetActive(false);
            message2.SetActive(true);
            message3.SetActive(false);
            star2.SetActive(true);
            star2.GetComponent<BrowniePoint>().ShowStar();
            PlayerPrefs.SetInt(currentLevel.ToString(), 2);
        }

        if (used <= levels[currentLevel].star3 && penalty <= 0) {
            message1.SetActive(true);
            message2.SetActive(false);
            message3.SetActive(false);
            star3.SetActive(true);
            star3.GetComponent<BrowniePoint>().ShowStar();
            PlayerPrefs.SetInt(currentLevel.ToString(), 3);
        }
        cameraAnim.enabled = true;
        cameraAnim.SetTrigger("Win");
        //Unlock the next level
        PlayerPrefs.SetInt("Played" + (currentLevel + 1).ToString(), 1);
    }

    //Method to see main menu after a win
    public void WinToMenu() {
        //Hide the stars
        star1.GetComponent<BrowniePoint>().HideStar();
        star2.GetComponent<BrowniePoint>().HideStar();
        star3.GetComponent<BrowniePoint>().HideStar();
        // On a final level currentLevel stays put, so the menu keeps that level loaded.
        if (!lastLevel) {               //Set up the next level
            currentLevel++;
            // Loads the next level into BuildingControl; DisplayObjects then lays out its buttons
            // and marks it played.
            bc.SetObjects(levels[currentLevel].objects, levels[currentLevel].amounts, levels[currentLevel].heightToWin);
            DisplayObjects(levels[currentLevel].objects, buttons);
            bc.DecreaseHappiness(true);
        }

        menu.target = "Main";
        menu.switchTo();
        cameraAnim.SetTrigger("WinToMenu");
        drawerAnim.SetTrigger("open");
    }

    //Method to deal with restarting a level after winning
    public void WinToRestart() {
        //hide star
        star1.GetComponent<BrowniePoint>().HideStar();
        star2.GetComponent<BrowniePoint>().HideStar();
        star3.GetComponent<BrowniePoint>().HideStar();
        // bc.Reset is not called here; Win already called bc.Reset(true).
        cameraAnim.SetTrigger("WinToRestart");
        ui.SetActive(true);
        bc.DecreaseHappiness(true);
        winUi.SetActive(false);
    }

    //Method to deal with continuing to the next level after winning
    public void WinToNextLevel() {
        //Hide stars
        star1.GetComponent<BrowniePoint>().HideStar();
        star2.GetComponent<BrowniePoint>().HideStar();
        star3.GetComponent<BrowniePoint>().HideStar();
        // No bound check here; Win hides the next-level button on final levels, which keeps this
        // handler from being reached there.
        currentLevel++;         //Set up the next level
        bc.DecreaseHappiness(true);
        bc.Reset(false);
        DisplayObjects(levels[currentLevel].objects, buttons);
        ui.SetActive(true);
        bc.SetObjects(levels[currentLevel].objects, levels[currentLevel].amounts, levels[currentLevel].heightToWin);
        cameraAnim.SetTrigger("WinToRestart");
    }

    //Method to go the settings page after winning a level
    public void WinToSettings() {
        //Hide stars
        star1.GetComponent<BrowniePoint>().HideStar();
        star2.GetComponent<BrowniePoint>().HideStar();
        star3.GetComponent<BrowniePoint>().HideStar();
        // Same next-level setup as WinToMenu, then opens the settings page instead of the main
        // one.
        if (!lastLevel) {
            currentLevel++;   //Set up the next level
            bc.SetObjects(levels[currentLevel].objects, levels[currentLevel].amounts, levels[currentLevel].heightToWin);
            DisplayObjects(levels[currentLevel].objects, buttons);
            bc.DecreaseHappiness(true);
        }
        ui.SetActive(true);
        menu.target = "Settings";
        menu.switchTo();
        drawerAnim.SetTrigger("open");
        cameraAnim.SetTrigger("WinToMenu");
    }

    //Method to go back to Restart back after a level before undoing the animation
    public void LoseToRestart() {
        // Keeps the current level; only happiness and BuildingControl are reset before the panel
        // is shown again.
        bc.DecreaseHappiness(true);
        bc.Reset(false);
        ui.SetActive(true); //Notably, this method does not have an animation with it
    }

    //Method to go back to menu after a level before undoing the animation
    public void LoseToLevels() {
        bc.DecreaseHappiness(true);
        bc.Reset(false);
        // Sets the menu target before switchTo so the drawer opens on the level list.
        menu.target = "LevelSelect";
        menu.switchTo();
        drawerAnim.SetTrigger("open");
        cameraAnim.enabled = true;
        cameraAnim.SetTrigger("LoseToMenu");
    }

    //Method to go to the settings page
    public void settings() {
        // These menu helpers only set the target and fire the drawer's openclose trigger; switchTo
        // is not called here.
        menu.target = "Settings";
        drawerAnim.SetTrigger("openclose");
    }

    //Method to go to the about page
    public void about() {
        menu.target = "About";
        drawerAnim.SetTrigger("openclose");
    }


    //Method to go to the level select menu
    public void LevelSelect() {
        menu.target = "LevelSelect";
        drawerAnim.SetTrigger("openclose");
    }

    //Method to go to the main menu
    public void MainMenu() {
        menu.target = "Main";
        drawerAnim.SetTrigger("openclose");
    }

    //Method to change the sound
    public void Sound(Slider s) {
        // AudioListener.volume is global, so the slider value scales all game audio; it is used as
        // given.
        AudioListener.volume = s.value;
    }
    public void NextInstruction() {
        // On the last page the instructions close and rewind to page 0, so they start from the
        // first image next time; with three images the pages go 0, 1, 2, then close.
        if (currentInstruction == (intstructions.Length - 1)) {
            foreach (GameObject picture in intstructions) {
                picture.SetActive(false);
            }
            intstructions[0].SetActive(true);
            instructionCanvas.SetActive(false);
            currentInstruction = 0;
        }
        else {
            currentInstruction++;
            foreach (GameObject picture in intstructions) {
                picture.SetActive(false);
            }
            intstructions[currentInstruction].SetActive(true);
        }
    }

    /// <summary>
    /// Closes the instructions at once, leaving them in the same rewound state as finishing the
    /// last page.
    /// </summary>
    public void Skip() {
        foreach (GameObject picture in intstructions) {
            picture.SetActive(false);
        }
        intstructions[0].SetActive(true);
        instructionCanvas.SetActive(false);
        currentInstruction = 0;
    }

}
