using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BuildingTests : GameTest
{
    [Fact]
    public void BuyingTakesOneFromTheCountAndHoldsThePieceUnderTheMouse()
    {
        Begin(0);
        Play("mouse 500 450", "click BuildingControl Buy Dice", "wait 0.5");
        GameObject dice = Find("Dice");
        Assert.Equal("1", Count("Dice"));
        Assert.True(dice.GetComponent<BuildingObject>().selected && BC.objectSelected);
        Assert.Equal((1f, 3f), (dice.transform.position.x, dice.transform.position.y), new Near(0.05f));
        // Buying while a piece is held gives nothing and takes nothing
        Play("click BuildingControl Buy Dice");
        Assert.Equal("1", Count("Dice"));

        Play("up 0", "wait 1");
        Drop("Dice", 300);
        Play("click BuildingControl Buy Dice");
        Assert.Equal("0", Count("Dice"));
        Assert.True(Shown("InvalidPlacementText"));
        Assert.Equal("You're out of this object!", Get<Text>("InvalidPlacementText").text);
        Assert.Equal(2, Engine.Objects.Count(g => g.name == "Dice"));
    }

    [Fact]
    public void TheHeldPieceFollowsTheMouseTurnsAndRestsWhereItIsLetGo()
    {
        Begin(0);
        Play("mouse 400 450", "click BuildingControl Buy Cube", "mouse 300 400", "wait 0.5");
        Transform cube = Find("Cube").transform;
        Assert.Equal((-1f, 2.5f), (cube.position.x, cube.position.y), new Near(0.05f));
        Play("down 1", "wait 0.2", "up 1");
        Assert.NotEqual(Quaternion.identity, cube.rotation);

        Play("up 0", "wait 1.5");
        Assert.InRange(Bottom(cube.gameObject), 1f, 1.01f);
        // Letting go of the mouse again leaves a falling piece falling
        Play("mouse 300 450", "click BuildingControl Buy Dice", "up 0", "wait 0.3", "down 0", "up 0");
        GameObject dice = Find("Dice");
        Assert.True(dice.GetComponent<Rigidbody>().velocity.y < -3f);
        Play("wait 1.5");
        float top = cube.GetComponent<Collider>().bounds.max.y;
        Assert.InRange(Bottom(dice), top, top + 0.01f);

        Play($"mouse 300 {300 + (dice.transform.position.y - 1.5f) * 100f}", "down 0", "mouse 450 450", "wait 1");
        Assert.True(dice.GetComponent<BuildingObject>().selected);
        Assert.Equal((0.5f, 3f), (dice.transform.position.x, dice.transform.position.y), new Near(0.05f));
    }

    [Fact]
    public void TheCameraZoomsAndMovesWithinItsLimitsOnlyWhileNoPieceIsHeld()
    {
        Begin(0);
        Transform cam = Find("MainCamera").transform;
        Play("scroll -1");
        Assert.Equal(-2.94f, cam.position.z, 3);
        Play("scroll 1");
        Assert.Equal(-3f, cam.position.z, 3);

        Play("mouse 400 300", "down 0", "mouse 400 400", "wait 2", "up 0");
        Assert.Equal(3.5f, cam.position.y, 3);
        Play("down 1");
        Play(Enumerable.Range(1, 10).Select(i => $"mouse {400 + i * 10} 400").ToArray());
        Play("up 1");
        Assert.Equal(0.75f, cam.position.x, 3);

        Play("click BuildingControl Buy Cube", "down 0", "mouse 400 100", "wait 1", "down 1", "mouse 100 100", "wait 0.5");
        Assert.Equal((0.75f, 3.5f), (cam.position.x, cam.position.y));
    }

    [Fact]
    public void ATowerAtTheLevelsHeightWinsStarsThatLevelSelectShows()
    {
        Begin(0);
        GameObject cube = Drop("Cube", 400);
        Assert.Equal(cube.GetComponent<Collider>().bounds.max.y, BC.heightLine.GetPosition(0).y, 4);
        Assert.False(Shown("TimerText"));
        Drop("Dice", 400);
        Assert.True(Shown("TimerText"));
        Assert.Equal("2", Get<Text>("TimerText").text);

        Play("wait 2.5");
        Assert.True(Shown("WinUI"));
        Assert.Equal("Remaining Blocks: 4", Get<Text>("ScoreText").text);
        Assert.True(Shown("Message1") && !Shown("Message2"));
        Play("wait 3");
        foreach (string star in new[] { "WinStar1", "WinStar2", "WinStar3" })
        {
            Assert.Equal("Show", Get<Animator>(star).lastTrigger);
            Assert.True(Get<AudioSource>(star).isPlaying);
        }
        Assert.Equal((3, 1), (PlayerPrefs.GetInt("0"), PlayerPrefs.GetInt("Played1")));
        Assert.DoesNotContain(Engine.Objects, g => g.name == "Cube");

        Play("click GM WinToMenu", "click GM LevelSelect", "wait 0.5");
        Assert.Equal((1f, 255f), (Get<Image>("Level1Star3").color.a, Get<Image>("Level2").color.a));
    }

    static void Win()
    {
        Begin(0);
        Drop("Cube", 400);
        Drop("Dice", 400);
        Play("wait 2.5");
        Assert.True(Shown("WinUI"));
    }

    [Fact]
    public void AfterAWinEachButtonLeadsWhereItSays()
    {
        Win();
        Play("click GM WinToRestart", "wait 1.1");
        Assert.Equal(0, GM.currentLevel);
        Assert.True(Shown("UI") && !Shown("WinUI"));
        Assert.Equal("4", Count("Cube"));

        Win();
        Play("click GM WinToNextLevel", "wait 1.1");
        Assert.Equal(1, GM.currentLevel);
        Assert.True(Shown("UI") && Shown("CardsButton"));
        Assert.Equal("3", Count("Cards"));

        Win();
        Play("click GM WinToMenu", "wait 0.6");
        Assert.Equal(1, GM.currentLevel);
        Assert.True(Shown("MainMenu"));
        Assert.Equal("open", Get<Animator>("Drawer").lastTrigger);

        Win();
        Play("click GM WinToSettings", "wait 0.6");
        Assert.Equal(1, GM.currentLevel);
        Assert.True(Shown("SettingsMenu") && Shown("UI"));

        Drop("Cards", 400);
        Assert.Equal("2", Count("Cards"));
        Play("click GM Reset", "wait 1.1");
        Assert.DoesNotContain(Engine.Objects, g => g.name == "Cards");
        Assert.Equal("3", Count("Cards"));
    }

    [Fact]
    public void TheFinishLineShowsTheEndGameMenuAndTheBuildMenuSlides()
    {
        Begin(0);
        Drop("Cube", 370);
        Drop("Cube", 430);
        // Two pieces in the zone count its one second down no faster than a single piece does
        Play("mouse 370 450", "click BuildingControl Buy Dice", "up 0", "mouse 430 450", "click BuildingControl Buy Dice", "up 0", "wait 1.2");
        Assert.False(Shown("EndGameMenu"));
        Play("wait 0.8");
        Assert.True(Shown("EndGameMenu"));
        Assert.Equal(0f, Get<RectTransform>("EndGameMenu").anchoredPosition.x);

        RectTransform menu = Get<RectTransform>("BuildMenu");
        Play("click BuildingMenu HideBuildingMenu 0.5");
        Assert.InRange(menu.anchoredPosition.x, 0f, 340f);
        Play("wait 0.5");
        Assert.Equal(350f, menu.anchoredPosition.x);
        Assert.True(Shown("OpenArrow"));
        Play("click BuildingMenu ShowBuildingMenu 0.5", "wait 0.5");
        Assert.Equal(-10f, menu.anchoredPosition.x);
        Assert.True(Shown("BuildMenu") && !Shown("OpenArrow"));
        Play("click BuildingMenu DisableMenus");
        Assert.True(!Shown("BuildMenu") && !Shown("EndGameMenu") && Shown("OpenArrow"));
    }

    [Fact]
    public void WinRulesGiveStarsByPiecesUsedLessHappinessAndGoalPiecePenalties()
    {
        Begin(0);
        int Stars(int used, float happiness, bool goal)
        {
            PlayerPrefs.SetInt("0", 0);
            BC.happiness = happiness;
            GM.wonWithGoalObject = goal;
            GM.Win(used);
            return PlayerPrefs.GetInt("0");
        }
        // Level one's limits: one star for 6 pieces, two for 4, three for 2
        Assert.Equal(new[] { 3, 2, 1, 0 }, new[] { 2, 4, 6, 7 }.Select(used => Stars(used, 1f, true)));
        Assert.Equal(new[] { 2, 1 }, new[] { 0.6f, 0.3f }.Select(happiness => Stars(2, happiness, true)));
        Assert.Equal(2, Stars(2, 1f, false));
        Assert.Equal(0, Stars(2, 0.3f, false));
    }
}

// Pairs of floats equal within a tolerance
class Near : System.Collections.Generic.IEqualityComparer<(float, float)>
{
    readonly float tolerance;

    public Near(float tolerance) { this.tolerance = tolerance; }

    public bool Equals((float, float) a, (float, float) b) => System.Math.Abs(a.Item1 - b.Item1) <= tolerance && System.Math.Abs(a.Item2 - b.Item2) <= tolerance;

    public int GetHashCode((float, float) a) => 0;
}
