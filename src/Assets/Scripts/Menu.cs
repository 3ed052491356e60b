using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour {
    private GameManager gm;                     //Get the reference to the Game Manager
    private Animator drawerAnim;                //Get the reference to the drawer animation
    public GameObject drawer;                   //Drawer gameobject, drag and drop on the editor
    public GameObject SettingsMenu;             //Settings menu in the drawer canvas, drag and drop
    public GameObject MainMenu;                 //Main menu  in the drawer canvas, drag and drop
    public GameObject AboutMenu;                //About menu in the drawer canvas, drag and drop
    public GameObject LevelSelectMenu;          //LevelSelect menu in the drawer canvas, drag and drop
    public string target;                       //which menu we are targetting
    public GameObject[] levelButtons;           //All the levels we can select
    private GameObject star1;                   //First star in the level icon
    private GameObject star2;                   //2nd star in the level icon
    private GameObject star3;                   //3rd star in the level icon
    private Color enabledColor;                 //The saturated alpha of the stars
    private Color disabledColor;                //The low saturation alpha of the stars
    private int maxLevel;                       //The highest level you've beat
    //Get the references
	// Use this for initialization
	void Start () {
        gm = GameObject.FindWithTag("GM").GetComponent<GameManager>();      //Get the GM reference
        drawerAnim = drawer.GetComponent<Animator>();                       //Grab the drawer animator
        enabledColor = levelButtons[0].transform.GetChild(0).GetComponent<Image>().color;  //Get the saturated alpha of the stars
        disabledColor = new Color(enabledColor.r, enabledColor.g, enabledColor.b, 0.25f);  //Make a desaturated alpha of the stars from the original alpha
    }
	
	// Update is called once per frame
	void Update () {
		
	}

    //Method to set the drawer to default position, used by the switch when changing levels
    public void SetDefault() {
        drawerAnim.SetTrigger("SetOpen");
    }
    
    //Method to switch between menu's
    //Differs from the pause menu in that it's contained in the camera drawer
    public void switchTo() {
        if (target == "Main")
        {
            MainMenu.SetActive(true);
            SettingsMenu.SetActive(false);
            AboutMenu.SetActive(false);
            LevelSelectMenu.SetActive(false);
        } else if (target == "Settings")
        {
            MainMenu.SetActive(false);
            SettingsMenu.SetActive(true);
            AboutMenu.SetActive(false);
            LevelSelectMenu.SetActive(false);
        } else if (target == "About")
        {
            MainMenu.SetActive(false);
            SettingsMenu.SetActive(false);
            AboutMenu.SetActive(true);
            LevelSelectMenu.SetActive(false);
        } else if (target == "LevelSelect") //Get the level select info
        {
            MainMenu.SetActive(false);
            SettingsMenu.SetActive(false);
            AboutMenu.SetActive(false);
            LevelSelectMenu.SetActive(true);
            for (int i = 0; i < levelButtons.Length; i++)   //Get the current level by iterating over all the "Played" sets in the PlayerPrefs
            {
                if (PlayerPrefs.GetInt("Played" + i.ToString()) == 1)
                {
                    maxLevel = i;
                }
            }
            for (int i = 0; i < levelButtons.Length; i++)
            {
                star1 = levelButtons[i].transform.GetChild(0).gameObject;               //Setup stars
                star2 = levelButtons[i].transform.GetChild(1).gameObject;
                star3 = levelButtons[i].transform.GetChild(2).gameObject;
                star1.GetComponent<Image>().color = disabledColor;
                star2.GetComponent<Image>().color = disabledColor;
                star3.GetComponent<Image>().color = disabledColor;
                if (PlayerPrefs.GetInt(i.ToString()) == 1)                              //Get the PlayerPrefs value at a particular level (level list)
                {                                                                       //to see how many stars you've earned
                    star1.GetComponent<Image>().color = enabledColor;                   //Saturate level colors based on pref value
                }
                else if (PlayerPrefs.GetInt(i.ToString()) == 2)
                {
                    star1.GetComponent<Image>().color = enabledColor;
                    star2.GetComponent<Image>().color = enabledColor;
                }
                else if (PlayerPrefs.GetInt(i.ToString()) == 3)
                {
                    star1.GetComponent<Image>().color = enabledColor;
                    star2.GetComponent<Image>().color = enabledColor;
                    star3.GetComponent<Image>().color = enabledColor;
                }
                levelButtons[i].GetComponent<Image>().color = new Color(255, 255, 255, 255);
                if (i >= (maxLevel + 1))                                //Level color differs for those that haven't unlocked these levels
                {
                    levelButtons[i].GetComponent<Image>().color = new Color(255, 255, 255, 0.5f);
                }
            }
    }
}
}
