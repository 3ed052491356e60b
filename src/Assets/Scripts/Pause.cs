using UnityEngine;

public class Pause : MonoBehaviour {
    private GameManager gm;                 //Get reference to the Game Manager
    public Animator anim;                   //Get reference to the main camera's animator
    public Animator drawerAnim;             //Get reference to the drawer's animator
    public BuildingControl bc;              //Reference to the BuildingControl class
    public GameObject ui;                   //Reference to the main UI
    public GameObject instructions;         //Reference to the Instructions canvas
    public GameObject drawer;               //Reference to the drawer
    private bool pause;                     //Whether we are pausing
    private Transform origin;               //Old position of the camera (unused)
    private Menu menu;                      //Reference to the Menu class
    bool show = false;                      //Bool that determines whether to show instructions
    bool def = true;                        //Whether we are in the level
    bool firstTime = true;                  //Checks first time playing to show instructions

	void Start () {
        anim.enabled = false;
        gm = GameObject.FindWithTag("GM").GetComponent<GameManager>();      //Get reference to the Game Manager
        menu = drawer.GetComponent<Menu>();                                 //Get reference to the Menu class
    }

    // Update is called once per frame
    void Update () {
		
	}

    //Method to start the game, after pausing and showing instructions or continuing while paused
    public void Continue() {
        pause = false;
        anim.SetTrigger("Play");
    }

    //Method to show tutorial wit button
    public void ShowTutorial() {
        pause = false;
        anim.SetTrigger("Play");
        show = true;
    }
    
    //Method to go to the default level setup
    //Each "SetDefault" method in the Pause is different in the parameters it uses to get back to the default settings
    //Each of these methods happen after an animation is complete.
    public void SetDefault() {
        def = true;
        anim.enabled = true;
        anim.SetTrigger("Default");
        anim.enabled = false;
        ui.SetActive(true);
        // show instructions for the tutorial (1st level only)
        if (show) {
          gm.instructionCanvas.SetActive(true);
        }
    }

    //Method to put the camera in menu position after the camera's play animation is done
    public void SetMenu() {
        anim.enabled = true;            //camera animation for pause menu
        anim.SetTrigger("Menu");
    }

    //Method to go to the menu scene aftr beating a level
    //All of these methods are pretty similar, all the changeLevels user an animation to transition exposing the next level
    //But there are different permutations based on if you just lost, or won and want to continue
    public void Menu() {
        bc.Reset(false);
        menu.target = "Main";
        menu.switchTo();
        anim.SetTrigger("PauseToMenu");
        drawerAnim.SetTrigger("open");
        ui.SetActive(false);
    }

    //Method for entering the pausemenu during a level
    public void PauseMenu() {
        ui.SetActive(false);
        anim.enabled = true;
        anim.SetTrigger("Pause");
    }

    //Method to show the instructions, used by pop up when you discover the instructions can be scrolled through
    public void ShowInstrutions() {
        if(gm.currentLevel == 0 && firstTime) {
          instructions.SetActive(true);
          firstTime = false;
        }
    }

    //Method to hide them, used by keyboard to hide the instructions popup
    public void HideInstructions() {
        instructions.SetActive(false);
    }
}
