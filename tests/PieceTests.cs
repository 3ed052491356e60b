/*
 * Drops and places building pieces in running levels and checks how falls, loads and joins change
 * the scene. Each fall lowers happiness by a third. The room's lights, music and materials follow
 * that value, and the third fall shows the lose menu. Further tests cover load sharing and
 * breaking, marshmallow springs that bend the mesh, straws hinging onto each other, and every
 * piece kind resting on the table and raising the tower height.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PieceTests : GameTest
{
    /// <summary>
    /// Happiness is read from the bar's fill amount, so 1 means full and each fall shows as a step
    /// of 1/3.
    /// </summary>
    static float Happiness => Get<Image>("HappinessBar").fillAmount;

    [Fact]
    public void FallenPiecesGoBackToTheBagCostBrowniePointsAndTheThirdLoses()
    {
        Begin(0);
        // Drop returns null for a cube that falls off at x 560. The cube goes back to the bag of
        // four and happiness drops from 1 to 2/3.
        Assert.Null(Drop("Cube", 560));
        Assert.Equal("4", Count("Cube"));
        Assert.Equal(2f / 3f, Happiness, 4);
        Assert.Equal("SlightDirtTable", Get<Renderer>("Table").material.name);
        Drop("Cube", 560);
        Assert.Equal("DirtyTable", Get<Renderer>("Table").material.name);
        Drop("Cube", 560);
        // The third fall swaps the background music for static noise and shows the lose menu in
        // place of the play UI.
        Assert.Equal(("StaticNoise", true), (Get<AudioSource>("BackgroundMusic").clip.name, Get<AudioSource>("BackgroundMusic").isPlaying));
        Assert.True(Shown("LoseMenu") && !Shown("UI"));

        // Restarting from the lose menu refills happiness and restores the normal music; going to
        // the level select instead also refills it.
        Play("click GM LoseToRestart", "wait 1.1");
        Assert.True(Shown("UI") && !Shown("LoseMenu"));
        Assert.Equal((1f, "BackgroundMusic", true), (Happiness, Get<AudioSource>("BackgroundMusic").clip.name, Get<AudioSource>("BackgroundMusic").isPlaying));

        Drop("Cube", 560);
        Drop("Cube", 560);
        Drop("Cube", 560);
        Play("click GM LoseToLevels", "wait 1.1");
        Assert.True(Shown("LevelSelectMenu") && !Shown("LoseMenu"));
        Assert.Equal(1f, Happiness);

        // In level 4 a fallen cube returns to a bag of five and costs no happiness.
        Begin(4);
        Drop("Cube", 560);
        Assert.Equal(("5", 1f), (Count("Cube"), Happiness));
    }

    [Fact]
    public void HappinessRulesChangeTheRoomAtTwoThirdsOneThirdAndNone()
    {
        Begin(0);
        // Room joins the intensities of light 1 and light 3, the music pitch and clip, and the
        // couch, table and wall material names, so each stage is checked in one assertion.
        string Room() => string.Join(" ", Get<Light>("Light1").intensity, Get<Light>("Light3").intensity, Get<AudioSource>("BackgroundMusic").pitch,
            Get<AudioSource>("BackgroundMusic").clip.name, Get<Renderer>("Couch").material.name, Get<Renderer>("Table").material.name, Get<Renderer>("Wall").material.name);
        BC.DecreaseHappiness();
        // Stages: at 2/3, light 1 goes from 0.6 to 0.4 and pitch to 0.8; at 1/3, to 0.2 and 0.4
        // with dirty materials; at zero, 0.1 and static noise at pitch 1, with the lose menu
        // shown.
        Assert.Equal("0.4 1.14 0.8 BackgroundMusic SlightDirtCouch SlightDirtTable SlightDirtWall", Room());
        BC.DecreaseHappiness();
        Assert.Equal("0.2 2.82 0.4 BackgroundMusic DirtyCouch DirtyTable DirtyWall", Room());
        Assert.False(Shown("LoseMenu"));
        BC.DecreaseHappiness();
        Assert.Equal("0.1 2.82 1 StaticNoise DirtyCouch DirtyTable DirtyWall", Room());
        Assert.True(Shown("LoseMenu"));
        // Passing true resets the room to clean materials, light 1 at 0.6, pitch 1 and happiness
        // 1.
        BC.DecreaseHappiness(true);
        Assert.Equal("0.6 1.14 1 BackgroundMusic Couch Table Wall", Room());
        Assert.Equal(1f, BC.happiness);
    }

    [Fact]
    public void APieceCarryingMoreThanItsStrengthBreaksAndAStrongOneStays()
    {
        Begin(4);
        // A piece on two others shares the load on it between them
        GameObject[] feet = { Drop("Cube", 380), Drop("Cube", 420) };
        Drop("PopsicleStick", 400);
        Drop("Dice", 400);
        // Each foot reports 1.5, so the stick and dice above add up to a load of 3 split evenly
        // between the two cubes.
        Assert.All(feet, f => Assert.Equal(1.5f, f.GetComponent<Warp>().weightAbove));
        Play("click GM Reset", "wait 1.1");

        // The card at x 340 carries three cubes and breaks, while the cube at x 460 carries three
        // dice and survives.
        GameObject card = Drop("PlayingCard", 340), cube = Drop("Cube", 460);
        ParticleSystem particles = card.GetComponent<BuildingObject>().ps;
        for (int i = 0; i < 3; i++)
        {
            Drop("Cube", 340);
            Drop("Dice", 460);
        }
        Assert.False(card);
        // The card's particle system is detached before the card is destroyed, so it keeps playing
        // after the card is gone.
        Assert.True(particles.isPlaying);
        Assert.Null(particles.transform.parent);
        Assert.True(cube);
        // Four cubes remain: the one at x 460 and the three dropped onto the card's spot.
        Assert.Equal(4, Engine.Objects.Count(g => g.name == "Cube"));
    }

    [Fact]
    public void MarshmallowSpringsShowOncePlacedStopWhatFallsOnItAndBendItsMesh()
    {
        Begin(4);
        // While the bought marshmallow is held, its four spring children stay inactive. Releasing
        // the mouse places it, activates the springs and disables the marshmallow's own collider.
        Play("mouse 400 450", "click BuildingControl Buy Marshmallow", "wait 0.2");
        GameObject marshmallow = Find("Marshmallow");
        GameObject[] springs = Enumerable.Range(0, 4).Select(i => marshmallow.transform.GetChild(i).gameObject).ToArray();
        Assert.DoesNotContain(springs, s => s.activeSelf);
        Play("up 0", "wait 1");
        Assert.All(springs, s => Assert.True(s.activeSelf));
        Assert.False(marshmallow.GetComponent<Collider>().enabled);

        GameObject dice = Drop("Dice", 400);
        // A dice dropped on the marshmallow rests on top of the fourth spring's collider, within
        // 0.01, since the springs now do the colliding.
        float top = springs[3].GetComponent<Collider>().bounds.max.y;
        Assert.InRange(Bottom(dice), top, top + 0.01f);

        Vector3 corner = marshmallow.GetComponent<MeshFilter>().mesh.vertices[0];
        // Pushing spring 0 down by 0.05 must pull mesh vertex 0 down by more than 0.01 within 0.1
        // seconds.
        springs[0].transform.localPosition += new Vector3(0f, -0.05f, 0f);
        Play("wait 0.1");
        Assert.True(marshmallow.GetComponent<MeshFilter>().mesh.vertices[0].y < corner.y - 0.01f);

        // The mouse y maps world height to screen height at 100 per unit from 300 at height 1.5,
        // so height 1.6 gives 310. Pressing there picks the marshmallow up, hiding the springs and
        // re-enabling its collider.
        Play($"mouse 400 {300 + (marshmallow.transform.position.y - 1.5f) * 100f}", "down 0");
        Assert.DoesNotContain(springs, s => s.activeSelf);
        Assert.True(marshmallow.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void AStrawThatTouchesAnotherStrawsEndJoinsIt()
    {
        Begin(4);
        GameObject first = Drop("Straw", 310), second = Drop("Straw", 390);
        // Finds the single child of the first straw tagged SnapStraw. The second straw's hinge
        // must connect to that end, while the first straw's hinge stays unconnected.
        Rigidbody end = Enumerable.Range(0, first.transform.childCount).Select(i => first.transform.GetChild(i))
            .Single(t => t.tag == "SnapStraw").GetComponent<Rigidbody>();
        Assert.Same(end, second.GetComponent<HingeJoint>().connectedBody);
        Assert.Null(first.GetComponent<HingeJoint>().connectedBody);
    }

    [Fact]
    public void EachPieceKindRestsAndCountsTowardTheTowerUnderItsOwnName()
    {
        Begin(4);
        // Each kind dropped at x 400 leaves four in its bag and rests with its bottom between 1
        // and 1.01. It is marked grounded and sets the tower height to its top, which is centre y
        // plus half the collider height. Reset clears the piece before the next kind is dropped.
        foreach (string kind in new[] { "Cube", "Dice", "Cards", "PlayingCard", "PopsicleStick", "Sphere", "Straw", "LegoGuy", "Marker", "Marshmallow" })
        {
            GameObject piece = Drop(kind, 400);
            Assert.Equal("4", Count(kind));
            Assert.InRange(Bottom(piece), 1f, 1.01f);
            Assert.True(piece.GetComponent<BuildingObject>().grounded);
            Assert.Equal(piece.transform.position.y + piece.GetComponent<Collider>().bounds.extents.y, BC.maxHeight);
            Play("click GM Reset", "wait 1.1");
        }
    }
}
