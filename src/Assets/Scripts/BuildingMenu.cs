/*
 * Slides the build menu and the end-game menu in and out by animating their anchored positions,
 * and refreshes the count labels on tagged object buttons. The static bm field gives other scripts
 * access to the instance. Each show or hide call sets a start position, toggles the open arrow and
 * hands off to LerpAnchoredPos, which moves the panel every frame and then snaps it onto the
 * target.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BuildingMenu : MonoBehaviour
{
    //The BuildingMenu instance
    public static BuildingMenu bm;

    //The menues
    public GameObject buildMenu;
    public GameObject endGameMenu;
    public GameObject openArrow;

    public List<GameObject> buttons = new List<GameObject>();
    private GameManager gm;
    
    private void Awake()
    {
        // Only the first instance to wake is stored; later instances leave bm unchanged.
        if (bm == null)
        {
            bm = this.gameObject.GetComponent<BuildingMenu>();
        }
    }

    private void Start()
    {
        gm = GameObject.FindWithTag("GM").GetComponent<GameManager>();
    }

    public void ShowBuildingMenu(float animationTime)
    {
        RectTransform rect = buildMenu.GetComponent<RectTransform>();
        // The panel starts offscreen at x=300 and slides in to x=-10.
        rect.anchoredPosition = new Vector2(300, 0);
        buildMenu.SetActive(true);
        openArrow.SetActive(false);
        StartCoroutine(LerpAnchoredPos(rect.anchoredPosition, new Vector2(-10, 0), animationTime, buildMenu));
    }

    public void DisableMenus()
    {
        buildMenu.SetActive(false);
        endGameMenu.SetActive(false);
        openArrow.SetActive(true);
    }

    public void HideBuildingMenu(float animationTime)
    {
        RectTransform rect = buildMenu.GetComponent<RectTransform>();
        openArrow.SetActive(true);
        // The menu is only slid out to x=350 and stays active; DisableMenus is what deactivates
        // it.
        StartCoroutine(LerpAnchoredPos(rect.anchoredPosition, new Vector2(350, 0), animationTime, buildMenu));
    }

    public void ShowEndGameMenu(float animationTime)
    {
        RectTransform rect = endGameMenu.GetComponent<RectTransform>();
        // Starts one screen width plus 50 to the right, so the panel slides in from offscreen to
        // the anchor origin.
        rect.anchoredPosition = new Vector2(Screen.width + 50, 0);

        endGameMenu.SetActive(true);
        StartCoroutine(LerpAnchoredPos(rect.anchoredPosition, Vector2.zero, animationTime, endGameMenu));
    }

    public void UpdateText(BuildingObject obj)
    {
        GameObject[] objects = GameObject.FindGameObjectsWithTag("ObjectButton");

        foreach(GameObject buttonObject in objects)
        {
            // Buttons are matched by name, so an object named Cards updates the button named
            // CardsButton with its count from amountOfObjects.
            if(buttonObject.name == obj.name + "Button")
            {
                buttonObject.transform.GetComponentInChildren<Text>().text = BuildingControl.bc.amountOfObjects[obj.name].ToString();
            }
        }

    }

    IEnumerator LerpAnchoredPos(Vector2 source, Vector2 target, float overTime, GameObject menu)
    {
        float startTime = Time.time;
        while (Time.time < startTime + overTime)
        {
            // The fraction rises from 0 toward 1; with overTime 0.5, a panel 0.25s in sits
            // halfway. If overTime is 0 the loop is skipped, and the assignment after the loop
            // always lands the panel exactly on the target.
            menu.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(source, target, (Time.time - startTime) / overTime);
            yield return null;
        }
        menu.GetComponent<RectTransform>().anchoredPosition = target;
    }
}
