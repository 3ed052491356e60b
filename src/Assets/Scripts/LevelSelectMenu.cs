using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public struct Page {            //Class that contains the objects in the level select page
    public GameObject[] levels;
}

public class LevelSelectMenu : MonoBehaviour {
    public Page[] levelButtons;     //All the levels
    public GameObject forwardButton;        //Button that goes forward a page
    public GameObject backButton;       //Button that goes back a page
    public GameObject mainMenuButton;       //Button that goes back to the main menu
    public int lastPage = 2;        //Last page index

	public void SelectPage(int pageNumber)
    {
        if (pageNumber == 1)        //Setup buttons depending on page number
        {
            forwardButton.SetActive(true);
            backButton.SetActive(false);
            mainMenuButton.SetActive(true);
        } else if (pageNumber == 2)
        {
            forwardButton.SetActive(false);
            backButton.SetActive(true);
            mainMenuButton.SetActive(false);
        }
        int levelNumbering = 1;
        foreach (Page level in levelButtons)        //Setup levels
        {
            foreach (GameObject button in level.levels)
            {
                if (levelNumbering == pageNumber)
                {
                    button.SetActive(true);
                }
                else
                {
                    button.SetActive(false);
                }
            }
            levelNumbering++;
        }
	}
	
}
