// Stand-in for the game's Unity scene: builds, in code, the objects, wiring, levels and prefabs that the scripts
// look up or are handed, as Unity would load them. Art is a blank placeholder: named materials, sprites and clips.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the whole Main scene in code each time Engine.Load calls Build: the game manager, the
/// room's furniture and floor, the camera, the drawer menus, the in-game UI, the win and lose
/// screens, the instructions, the line markers and the building controllers. It then wires each
/// script's public fields to the objects they need, so a field that is left out stays null for that
/// script. Levels runs last, making one prefab per piece kind, handing each to Engine.Prefab so it
/// leaves the scene and can only be instantiated, and returning the five level definitions the game
/// manager receives.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Game.Start registers Build under this name, and SceneManager.LoadScene with the same name
    /// rebuilds the scene from scratch.
    /// </summary>
    public const string Name = "Main";

    // The pieces by prefab name, for the commands' arguments
    public static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    /// <summary>
    /// The gold of earned stars; the locked level's stars use the same hue at a quarter alpha.
    /// </summary>
    static readonly Color StarColor = new Color(1f, 0.8f, 0f);

    public static void Build()
    {
        // Build runs again on every load of the scene, so each build starts from an empty table
        // and holds only its own prefabs.
        prefabs.Clear();
        GameObject gmObject = Make("GM");
        gmObject.tag = "GM";
        GameManager gm = gmObject.AddComponent<GameManager>();
        gm.victorySource = gmObject.AddComponent<AudioSource>();
        gm.victorySource.clip = new AudioClip { name = "Victory" };

        // The room
        GameObject table = Solid("Table", new Vector3(0f, 0.5f, -0.5f), new Vector3(2.4f, 1f, 1.5f));
        // Solid gives the table, couch and wall non-trigger boxes. With its center at 0.5 and a
        // height of 1, the table's top is at 1.
        GameObject couch = Solid("Couch", new Vector3(5f, 0.4f, -0.5f), new Vector3(2f, 0.8f, 1f));
        GameObject wall = Solid("Wall", new Vector3(0f, 2f, 0.5f), new Vector3(20f, 20f, 0.1f));
        wall.layer = 8;
        GameObject floor = Make("Floor");
        floor.tag = "ReturnObject";
        floor.transform.position = new Vector3(0f, -0.5f, -0.5f);
        // The floor's box is a trigger, unlike the table's, couch's and wall's.
        Box(floor, new Vector3(40f, 1f, 4f), true);
        var lights = new Light[3];
        for (int i = 0; i < 3; i++)
        {
            lights[i] = Make("Light" + (i + 1)).AddComponent<Light>();
        }
        AudioSource music = Make("BackgroundMusic").AddComponent<AudioSource>();
        music.clip = new AudioClip { name = "BackgroundMusic" };
        // The music starts at once; its clip is also handed to BuildingControl as backgroundMusic.
        music.Play();

        // The camera, its animation events and the pause menu
        GameObject cam = Make("MainCamera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0f, 1.5f, -3f);
        cam.AddComponent<Camera>();
        Animator camAnim = cam.AddComponent<Animator>();
        camAnim.AddEvent("Start", 1f, "SetDefault");
        camAnim.AddEvent("Play", 1f, "SetDefault");
        camAnim.AddEvent("Pause", 1f, "SetMenu");
        Pause pause = cam.AddComponent<Pause>();

        // The drawer and its menus
        GameObject drawer = Make("Drawer");
        Animator drawerAnim = drawer.AddComponent<Animator>();
        drawerAnim.AddEvent("openclose", 0.5f, "switchTo");
        Menu menu = drawer.AddComponent<Menu>();
        menu.drawer = drawer;
        menu.MainMenu = Panel("MainMenu", drawer);
        foreach (string button in new[] { "StoryButton", "LevelSelectButton", "SettingsButton", "AboutButton" })
        {
            // The main menu's buttons are bare image panels; clicks reach scripts through the
            // click command, not through the buttons.
            Panel(button, menu.MainMenu).AddComponent<Image>();
        }
        // The settings, about and level select menus start inactive, so only the main menu shows
        // after a load.
        menu.SettingsMenu = Panel("SettingsMenu", drawer, false);
        Slider volume = Panel("VolumeSlider", menu.SettingsMenu).AddComponent<Slider>();
        // The slider's new value is ignored here: GameManager.Sound is handed the slider itself.
        volume.onValueChanged = v => gm.Sound(volume);
        menu.AboutMenu = Panel("AboutMenu", drawer, false);
        Label("AboutText", menu.AboutMenu, "Stack the household pieces up to the line. Keep the brownie points.");
        menu.LevelSelectMenu = Panel("LevelSelectMenu", drawer, false);
        LevelSelectMenu levelSelect = menu.LevelSelectMenu.AddComponent<LevelSelectMenu>();
        var levelButtons = new GameObject[5];
        for (int i = 0; i < 5; i++)
        {
            // Panel's third argument leaves the first four level buttons active and builds the
            // fifth inactive.
            levelButtons[i] = Panel("Level" + (i + 1), menu.LevelSelectMenu, i < 4);
            levelButtons[i].AddComponent<Image>();
            for (int s = 1; s <= 3; s++)
            {
                // Story levels get full gold stars; the fifth button's three stars are faded to
                // alpha 0.25.
                Panel("Level" + (i + 1) + "Star" + s, levelButtons[i]).AddComponent<Image>().color = i < 4 ? StarColor : new Color(1f, 0.8f, 0f, 0.25f);
            }
        }
        // Free build is always open and earns no stars: Menu shades the story levels only
        menu.levelButtons = new[] { levelButtons[0], levelButtons[1], levelButtons[2], levelButtons[3] };
        // The first page reuses the four story buttons given to Menu, and the second holds the
        // free-build button. The back button starts hidden and the forward button shown, matching
        // page one.
        levelSelect.levelButtons = new[] { new Page { levels = menu.levelButtons }, new Page { levels = new[] { levelButtons[4] } } };
        levelSelect.forwardButton = Panel("ForwardButton", menu.LevelSelectMenu);
        levelSelect.backButton = Panel("BackButton", menu.LevelSelectMenu, false);
        levelSelect.mainMenuButton = Panel("MainMenuButton", menu.LevelSelectMenu);

        // The main UI: the build menu with a button per piece kind, the bars and texts
        GameObject ui = Panel("UI", null);
        GameObject buildMenu = Panel("BuildMenu", ui);
        var pieceButtons = new List<GameObject>();
        // Ten piece kinds, in the same order as the free-build level's pieces. Each button is
        // tagged ObjectButton, with an icon named after its piece and a count label that starts at
        // "0".
        foreach (string piece in new[] { "Cube", "Dice", "Cards", "PlayingCard", "PopsicleStick", "Sphere", "Straw", "LegoGuy", "Marker", "Marshmallow" })
        {
            GameObject button = Panel(piece + "Button", buildMenu);
            button.tag = "ObjectButton";
            button.AddComponent<Image>().sprite = new Sprite(piece + "Icon");
            Label(piece + "Count", button, "0");
            pieceButtons.Add(button);
        }
        GameObject endGameMenu = Panel("EndGameMenu", ui, false);
        Label("EndGameText", endGameMenu, "The tower reached the line!");
        GameObject openArrow = Panel("OpenArrow", ui, false);
        Image happinessBar = Panel("HappinessBar", ui).AddComponent<Image>();
        GameObject timerText = Label("TimerText", ui, "").gameObject;
        // Label always makes an active object, so the timer and the invalid placement text are
        // hidden afterwards.
        timerText.SetActive(false);
        GameObject invalidText = Label("InvalidPlacementText", ui, "").gameObject;
        invalidText.SetActive(false);
        Image goalImage = Panel("GoalObjectImage", ui).AddComponent<Image>();
        Panel("PauseButton", ui).AddComponent<Image>();

        // The win UI with its stars and messages, and the lose menu
        GameObject winUi = Panel("WinUI", null);
        var stars = new GameObject[3];
        for (int s = 0; s < 3; s++)
        {
            stars[s] = Panel("WinStar" + (s + 1), winUi);
            stars[s].AddComponent<Image>().color = StarColor;
            stars[s].AddComponent<Animator>();
            stars[s].AddComponent<AudioSource>().clip = new AudioClip { name = "StarSound" };
            // Each star is numbered 1 to 3 with an animation time of 0.5 and gets its own animator
            // and star sound.
            BrowniePoint point = stars[s].AddComponent<BrowniePoint>();
            point.starNumber = s + 1;
            point.animationTime = 0.5f;
        }
        gm.message1 = Label("Message1", winUi, "Perfect! Three stars!").gameObject;
        gm.message2 = Label("Message2", winUi, "Nice! Two stars.").gameObject;
        gm.message3 = Label("Message3", winUi, "You made it. One star.").gameObject;
        Text scoreText = Label("ScoreText", winUi, "");
        gm.nextLevelButton = Panel("NextLevelButton", winUi);
        // The Win prefix keeps these names apart from the main menu's SettingsButton, since
        // commands pick objects by name.
        foreach (string button in new[] { "RestartButton", "MenuButton", "SettingsButton" })
        {
            Panel("Win" + button, winUi);
        }
        GameObject loseMenu = Panel("LoseMenu", null, false);
        Label("LoseText", loseMenu, "Too many pieces fell. Nobody is happy.");

        // The instructions
        GameObject instructionCanvas = Panel("InstructionCanvas", null, false);
        var pictures = new GameObject[4];
        for (int i = 0; i < pictures.Length; i++)
        {
            // Only the first of the four pictures starts active, so the canvas opens on picture
            // one.
            pictures[i] = Panel("Instruction" + (i + 1), instructionCanvas, i == 0);
            pictures[i].AddComponent<Image>().sprite = new Sprite("Instruction" + (i + 1));
        }
        GameObject popup = Panel("InstructionsPopup", null, false);
        Label("PopupText", popup, "Click the pictures to scroll through the instructions.");

        // Building: the height line, the finish line and the controllers
        LineRenderer heightLine = Make("HeightLine").AddComponent<LineRenderer>();
        GameObject finishLine = Make("FinishLine", typeof(RectTransform));
        // Its box is a thin trigger 10 wide and 0.1 high.
        finishLine.AddComponent<FinishLine>().timeRequired = 1f;
        Box(finishLine, new Vector3(10f, 0.1f, 1f), true);
        // On "Ignore Raycast": neither the mouse nor a piece's Warp sees the line
        finishLine.layer = 2;

        GameObject bcObject = Make("BuildingControl");
        BuildingControl bc = bcObject.AddComponent<BuildingControl>();
        // The fallen-piece limit is private, so it is set through reflection with flags that must
        // find a non-public instance field, or GetField returns null and SetValue throws.
        typeof(BuildingControl).GetField("allowedFallenObjects", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(bc, 3);
        bc.invalidPlacement = new Material("InvalidPlacement");
        bc.invalidPlacementText = invalidText;
        bc.heightLine = heightLine;
        bc.finishLine = finishLine;
        bc.scoreText = scoreText;
        bc.timerText = timerText;
        bc.resetForce = 5;
        bc.happinessBar = happinessBar;
        bc.loseMenu = loseMenu;
        bc.lights = lights;
        bc.backgroundAudioSource = music;
        bc.backgroundMusic = music.clip;
        bc.staticNoise = new AudioClip { name = "StaticNoise" };
        bc.table = table;
        bc.couch = couch;
        bc.wall = wall;
        // The normal materials are the ones Solid gave each renderer, named after the object; the
        // slightly dirty and dirty ones are separate named materials.
        bc.normalTableMaterial = table.GetComponent<Renderer>().material;
        bc.normalCouchMaterial = couch.GetComponent<Renderer>().material;
        bc.normalWallMaterial = wall.GetComponent<Renderer>().material;
        bc.slightDirtTableMaterial = new Material("SlightDirtTable");
        bc.slightDirtCouchMaterial = new Material("SlightDirtCouch");
        bc.slightDirtWallMaterial = new Material("SlightDirtWall");
        bc.dirtyTableMaterial = new Material("DirtyTable");
        bc.dirtyCouchMaterial = new Material("DirtyCouch");
        bc.dirtyWallMaterial = new Material("DirtyWall");

        BuildingMenu bm = Make("BuildingMenu").AddComponent<BuildingMenu>();
        bm.buildMenu = buildMenu;
        bm.endGameMenu = endGameMenu;
        bm.openArrow = openArrow;
        bm.buttons = pieceButtons;

        Make("EventSystem").AddComponent<EventSystem>();
        Make("LoadLevel").AddComponent<LoadLevel>();

        pause.anim = camAnim;
        pause.drawerAnim = drawerAnim;
        pause.bc = bc;
        pause.ui = ui;
        pause.instructions = popup;
        pause.drawer = drawer;

        gm.camera = cam;
        gm.drawer = drawer;
        gm.ui = ui;
        gm.winUi = winUi;
        gm.star1 = stars[0];
        gm.star2 = stars[1];
        gm.star3 = stars[2];
        gm.bc = bc;
        gm.instructionCanvas = instructionCanvas;
        // The four instruction pictures, of which only the first starts active.
        gm.intstructions = pictures;
        gm.goalObjectImage = goalImage;
        // Levels comes last, after every scene object exists.
        gm.levels = Levels();
    }

    // Four story levels, then free build at index 4: pieces, amounts, star limits, height (the table's top is at 1) and goal piece
    static level[] Levels()
    {
        // Sizes are box sizes in x, y and z, all 0.2 deep; strength stays at 300 unless given, and
        // the thin pieces get 2.
        BuildingObject cube = Piece<CubeObject>("Cube", new Vector3(0.3f, 0.3f, 0.2f));
        BuildingObject dice = Piece<Dice>("Dice", new Vector3(0.2f, 0.2f, 0.2f));
        BuildingObject cards = Piece<Cards>("Cards", new Vector3(0.5f, 0.06f, 0.2f), 2f);
        // Cards.Place leaves the collider as it is: the cards' own collider is solid from the start
        cards.GetComponent<Collider>().isTrigger = false;
        BuildingObject playingCard = Piece<PlayingCard>("PlayingCard", new Vector3(0.4f, 0.02f, 0.2f), 2f);
        BuildingObject popsicle = Piece<PopsicleObject>("PopsicleStick", new Vector3(0.6f, 0.04f, 0.2f), 2f);
        BuildingObject sphere = Piece<SphereObject>("Sphere", new Vector3(0.25f, 0.25f, 0.2f));
        BuildingObject straw = Piece<StrawObject>("Straw", new Vector3(0.7f, 0.06f, 0.2f), 2f);
        // The straw gets a hinge and ConnectStraws, and a child end tagged SnapStraw.
        straw.gameObject.AddComponent<HingeJoint>();
        straw.gameObject.AddComponent<ConnectStraws>();
        GameObject end = Make("StrawEnd");
        end.tag = "SnapStraw";
        end.transform.parent = straw.transform;
        // The end's center at 0.43 with a width of 0.08 spans 0.39 to 0.47, just past the straw's
        // half length of 0.35 and the larger trigger's 0.37, so it sticks out beyond both.
        end.transform.localPosition = new Vector3(0.43f, 0f, 0f);
        end.AddComponent<Rigidbody>().useGravity = false;
        Box(end, new Vector3(0.08f, 0.06f, 0.2f), true);
        // The Lego guy is the only piece with strength 300 given explicitly and the only one built
        // with a MeshRenderer instead of a plain Renderer.
        BuildingObject lego = Piece<LegoGuyObject>("LegoGuy", new Vector3(0.15f, 0.3f, 0.2f), 300f, true);
        BuildingObject marker = Piece<Marker>("Marker", new Vector3(0.1f, 0.6f, 0.2f));
        BuildingObject marshmallow = Piece<MarshmallowObject>("Marshmallow", new Vector3(0.25f, 0.25f, 0.2f));
        var mesh = new Mesh { name = "Marshmallow" };
        var corners = new List<Vector3>();
        // The eight corners of a box of half sizes 0.125, 0.125 and 0.1, matching the piece's 0.25
        // by 0.25 by 0.2 size. x varies slowest and z fastest, so the first two vertices are
        // (-0.125, -0.125, -0.1) and (-0.125, -0.125, 0.1).
        foreach (float x in new[] { -0.125f, 0.125f })
            foreach (float y in new[] { -0.125f, 0.125f })
                foreach (float z in new[] { -0.1f, 0.1f })
                    corners.Add(new Vector3(x, y, z));
        mesh.vertices = corners.ToArray();
        marshmallow.gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
        marshmallow.gameObject.AddComponent<MeshDeformation>();
        // Prefab recurses through transform children, so this runs after every end, spring and
        // particle child is parented, taking them out of the scene along with their pieces.
        foreach (GameObject prefab in prefabs.Values)
        {
            Engine.Prefab(prefab);
        }

        // Pieces and amounts pair by index; level one gives 4 cubes and 2 dice. The three star
        // limits fall from star1 to star3 in every level. Heights are absolute, so 1.5 is half a
        // unit above the table's top at 1. Free build gives five of each of the ten kinds, fifty
        // pieces, and needs a height of 3.
        return new[]
        {
            Level(new[] { cube, dice }, new[] { 4, 2 }, 6, 4, 2, 1.5f, dice),
            Level(new[] { cards, playingCard, popsicle, cube }, new[] { 3, 3, 3, 3 }, 10, 7, 4, 1.6f, playingCard),
            Level(new[] { straw, sphere, marshmallow, cube }, new[] { 4, 3, 2, 3 }, 10, 7, 4, 1.7f, marshmallow),
            Level(new[] { lego, marker, dice, cube }, new[] { 2, 2, 4, 4 }, 10, 7, 4, 1.9f, lego),
            Level(new[] { cube, dice, cards, playingCard, popsicle, sphere, straw, lego, marker, marshmallow }, new[] { 5, 5, 5, 5, 5, 5, 5, 5, 5, 5 }, 50, 40, 30, 3f, cube)
        };
    }

    static level Level(BuildingObject[] objects, int[] amounts, int star1, int star2, int star3, float height, BuildingObject goal)
    {
        return new level { objects = objects, amounts = amounts, star1 = star1, star2 = star2, star3 = star3, heightToWin = height, goalObject = goal };
    }

    // A piece prefab: a rigidbody, a first collider that Place makes solid, a slightly larger trigger that tells it
    // it rests on something, its Warp and the particles it breaks into
    static BuildingObject Piece<T>(string name, Vector3 size, float strength = 300f, bool meshRenderer = false) where T : BuildingObject, new()
    {
        GameObject go = Make(name);
        go.tag = "BuildingObject";
        // Only pieces asked for with meshRenderer, here the Lego guy, get a MeshRenderer.
        Renderer renderer = meshRenderer ? go.AddComponent<MeshRenderer>() : go.AddComponent<Renderer>();
        renderer.material = new Material(name);
        // All three material slots hold the same named material.
        renderer.materials = new[] { renderer.material, renderer.material, renderer.material };
        go.AddComponent<Rigidbody>();
        // Both boxes start as triggers, and the exact-size one comes first. The second is larger
        // by 0.04 in x and z and 0.016 in y, so a cube's 0.3 by 0.3 by 0.2 becomes 0.34 by 0.316
        // by 0.24.
        Box(go, size, true);
        Box(go, size + new Vector3(0.04f, 0.016f, 0.04f), true);
        go.AddComponent<Warp>().strength = strength;
        T piece = go.AddComponent<T>();
        if (typeof(T) == typeof(MarshmallowObject))
        {
            // The springs it stands on; the first also holds its particles
            for (int i = 0; i < 4; i++)
            {
                GameObject spring = Make("Spring" + (i + 1));
                spring.transform.parent = go.transform;
                // Springs sit at x and y of plus or minus 0.09: i = 0 at (-0.09, -0.09), 1 at
                // (0.09, -0.09), 2 at (-0.09, 0.09) and 3 at (0.09, 0.09). Their 0.07 boxes reach
                // 0.125 from the center, the marshmallow's own half size.
                spring.transform.localPosition = new Vector3(i % 2 == 0 ? -0.09f : 0.09f, i < 2 ? -0.09f : 0.09f, 0f);
                // The spring boxes are solid, not triggers.
                Box(spring, new Vector3(0.07f, 0.07f, 0.2f), false);
            }
            // GetChild(0) is Spring1, because it was the first child parented.
            piece.ps = go.transform.GetChild(0).gameObject.AddComponent<ParticleSystem>();
        }
        else
        {
            // Other pieces get a separate child named Particles to hold their particle system.
            GameObject particles = Make("Particles");
            particles.transform.parent = go.transform;
            piece.ps = particles.AddComponent<ParticleSystem>();
        }
        // Keyed by name, so a later prefab with the same name would replace the earlier one.
        prefabs[name] = go;
        return piece;
    }

    static GameObject Make(string name, params Type[] components) => new GameObject(name, components);

    static GameObject Solid(string name, Vector3 position, Vector3 size)
    {
        GameObject go = Make(name);
        go.transform.position = position;
        go.AddComponent<Renderer>().material = new Material(name);
        // A solid box with a material named after the object.
        Box(go, size, false);
        return go;
    }

    static void Box(GameObject go, Vector3 size, bool trigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
    }

    static GameObject Panel(string name, GameObject parent, bool active = true)
    {
        GameObject go = Make(name, typeof(RectTransform));
        // A null parent leaves the panel as a root, shown at the top level of the show tree.
        go.transform.parent = parent?.transform;
        go.SetActive(active);
        return go;
    }

    static Text Label(string name, GameObject parent, string text)
    {
        Text label = Panel(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }
}
