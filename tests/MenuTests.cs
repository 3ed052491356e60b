/*
 * Drives the game through scripted clicks, waits and slider moves, then checks which menus are
 * shown, the current level, piece counts and stored progress. Waits after clicks give menu and
 * level transitions time to finish before the assertions run. Progress is seeded through
 * PlayerPrefs: key "0" holds the first level's stars and "Played1" decides whether level 1 can be
 * started.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    [Fact]
    public void StartingSetsUpLevelOneAndTheDrawerShowsTheMainMenu()
    {
        Assert.Equal(0, GM.currentLevel);
        // Level 0 uses only cubes and dice, so the cards button stays hidden until a level that
        // uses cards starts, as in the level 1 start below.
        Assert.True(Find("CubeButton").activeSelf && Find("DiceButton").activeSelf && !Find("CardsButton").activeSelf);
        Assert.Equal(("4", "2"), (Count("Cube"), Count("Dice")));
        Assert.True(Shown("MainMenu"));
        Assert.False(Shown("SettingsMenu") || Shown("UI") || Shown("WinUI") || Shown("LoseMenu"));
    }

    [Fact]
    public void TheDrawerSwitchesBetweenItsMenus()
    {
        string[] menus = { "MainMenu", "SettingsMenu", "AboutMenu", "LevelSelectMenu" };
        foreach (var (method, menu) in new[] { ("settings", "SettingsMenu"), ("about", "AboutMenu"), ("LevelSelect", "LevelSelectMenu"), ("MainMenu", "MainMenu") })
        {
            Play("click GM " + method, "wait 0.5");
            // After each click exactly one of the four drawer menus is shown, and the last pair
            // checks that returning to the main menu hides the others again.
            Assert.Equal(new[] { menu }, menus.Where(Shown));
        }
    }

    [Fact]
    public void LevelSelectShowsStarsDimsLockedLevelsAndStartsOnlyUnlockedOnes()
    {
        // With two stars stored for the first level, the earned star images show alpha 1 and the
        // third, unearned one shows 0.25.
        PlayerPrefs.SetInt("0", 2);
        Play("click GM LevelSelect", "wait 0.5");
        Assert.Equal(new[] { 1f, 1f, 0.25f }, new[] { 1, 2, 3 }.Select(s => Get<Image>("Level1Star" + s).color.a));
        // The first level button keeps full alpha while the locked second level is dimmed to 0.5.
        Assert.Equal((255f, 0.5f), (Get<Image>("Level1").color.a, Get<Image>("Level2").color.a));

        // Page 2 starts at the fifth level and offers only a back button, while page 1 offers only
        // a forward button.
        Play("click LevelSelectMenu SelectPage 2");
        Assert.True(Shown("Level5") && Shown("BackButton") && !Shown("Level1") && !Shown("ForwardButton"));
        Play("click LevelSelectMenu SelectPage 1");
        Assert.True(Shown("Level1") && Shown("ForwardButton") && !Shown("Level5"));

        // Without the Played1 key, choosing level 1 leaves the game on level 0 with the play UI
        // hidden. Once the key is set, the same click starts level 1, swaps the dice for a bag of
        // three cards and closes the drawer.
        Play("click GM SelectLevel 1", "wait 1.1");
        Assert.Equal(0, GM.currentLevel);
        Assert.False(Shown("UI"));
        PlayerPrefs.SetInt("Played1", 1);
        Play("click GM SelectLevel 1", "wait 1.1");
        Assert.Equal(1, GM.currentLevel);
        Assert.True(Shown("CardsButton") && !Shown("DiceButton"));
        Assert.Equal("3", Count("Cards"));
        Assert.Equal("close", Get<Animator>("Drawer").lastTrigger);
    }

    [Fact]
    public void StoryBeginsLevelOne()
    {
        // Beginning level 4 first means the assertions show Begin(0) switching back to level 0,
        // rather than checking state left over from startup.
        Begin(4);
        Begin(0);
        Assert.Equal(0, GM.currentLevel);
        Assert.True(Shown("UI") && Shown("CubeButton") && !Shown("CardsButton"));
        Assert.Equal("Default", Get<Animator>("MainCamera").lastTrigger);
    }

    [Fact]
    public void TheSliderSetsTheVolume()
    {
        Play("click GM settings", "wait 0.5", "slide VolumeSlider 0.25");
        Assert.Equal(0.25f, AudioListener.volume);
    }

    [Fact]
    public void PauseContinuesShowsTheTutorialAndGoesBackToTheMenu()
    {
        Begin(0);
        // Pausing hides the play UI and sends the camera to its menu view. Continue restores the
        // UI without the tutorial canvas, while ShowTutorial restores it with the canvas.
        Play("click MainCamera PauseMenu", "wait 1");
        Assert.False(Shown("UI"));
        Assert.Equal("Menu", Get<Animator>("MainCamera").lastTrigger);
        Play("click MainCamera Continue", "wait 1");
        Assert.True(Shown("UI") && !Shown("InstructionCanvas"));
        Play("click MainCamera PauseMenu", "wait 1", "click MainCamera ShowTutorial", "wait 1");
        Assert.True(Shown("UI") && Shown("InstructionCanvas"));

        Play("click GM Skip");
        // The cube dropped here must be gone from the scene after returning to the main menu, with
        // the bag back at four.
        Drop("Cube", 400);
        Play("click MainCamera PauseMenu", "wait 1", "click MainCamera Menu", "wait 1.1");
        Assert.True(Shown("MainMenu") && !Shown("UI"));
        Assert.DoesNotContain(Engine.Objects, g => g.name == "Cube");
        Assert.Equal("4", Count("Cube"));
    }

    [Fact]
    public void InstructionsPopUpOnceAndTheirPicturesGoRound()
    {
        Begin(0);
        // The popup shows only on the first request; once it has been hidden, a second request
        // leaves it hidden.
        Play("click MainCamera ShowInstrutions");
        Assert.True(Shown("InstructionsPopup"));
        Play("click MainCamera HideInstructions", "click MainCamera ShowInstrutions");
        Assert.False(Shown("InstructionsPopup"));

        // Joins the numbers of the active Instruction1 to Instruction4 objects, so "1" means only
        // the first picture is showing.
        string Pictures() => string.Concat(Enumerable.Range(1, 4).Where(i => Find("Instruction" + i).activeSelf));
        Play("click MainCamera PauseMenu", "wait 1", "click MainCamera ShowTutorial", "wait 1");
        Assert.Equal("1", Pictures());
        // Next steps through pictures 2, 3 and 4, then wraps to 1 and closes the tutorial canvas.
        foreach (string next in new[] { "2", "3", "4", "1" })
        {
            Play("click GM NextInstruction");
            Assert.Equal(next, Pictures());
        }
        Assert.False(Shown("InstructionCanvas"));

        // Skipping part way through also resets the pictures to the first one for the next
        // showing.
        Play("click MainCamera PauseMenu", "wait 1", "click MainCamera ShowTutorial", "wait 1", "click GM NextInstruction", "click GM Skip");
        Assert.Equal("1", Pictures());
        Assert.False(Shown("InstructionCanvas"));
    }

    [Fact]
    public void ReloadingBuildsTheGameAnewAndKeepsProgress()
    {
        // Three stars stored before the reload must still light the third star afterwards.
        PlayerPrefs.SetInt("0", 3);
        GameObject old = Find("GM");
        // Loading an unknown scene only logs an error and leaves the existing game object alive.
        Play("click LoadLevel LevelLoad Nowhere");
        Assert.Contains("'Nowhere' couldn't be loaded", log.ToString());
        Assert.True(old);

        // A real reload destroys the old object, registers the new one as GameManager.gm and
        // refills the bag with four cubes.
        Play("click LoadLevel LevelLoad Main", "wait 0.1");
        Assert.False(old);
        Assert.Same(Get<GameManager>("GM"), GameManager.gm);
        Assert.Equal("4", Count("Cube"));
        Play("click GM LevelSelect", "wait 0.5");
        Assert.Equal(1f, Get<Image>("Level1Star3").color.a);
    }
}
