/*
 * Builds in code the object trees of the two scenes that EngineLoop loads by name, plus the
 * prefabs the game instantiates, and wires each script's public fields to the objects it reads.
 * MainMenu holds the managers, the animated menu and a panel switcher. GameAR holds the camera,
 * the AR session with its placement setup, the selectors, and a canvas with buttons and overlay
 * screens. Each prefab helper builds a tree and then hands it to EngineLoop.MakePrefab, which
 * takes it out of the live scene so it serves only as a template. Names matter, because Program
 * finds buttons and panels by gameObject.name.
 */
using System;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;

/// <summary>
/// The host's part: builds the scenes and prefabs that the scripts expect, with blank placeholders
/// for art and sound.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Team colours, listed in the order they are added to teamcolors; Program.ColourName compares
    /// against these exact values.
    /// </summary>
    public static readonly Color Blue = new Color(0, 0, 1);
    public static readonly Color Red = new Color(1, 0, 0);

    public static void MainMenu()
    {
        Make("GameManager").AddComponent<GameManager>();
        AudioManager audioManager = Make("AudioManager").AddComponent<AudioManager>();
        audioManager.menuloop = Clip("menuloop");
        audioManager.backgroundloop = Clip("backgroundloop");
        audioManager.audioSource = audioManager.gameObject.AddComponent<AudioSource>();
        // The source starts on the menu loop at half volume, and Look reports this clip, its
        // volume and whether it is playing.
        audioManager.audioSource.clip = audioManager.menuloop;
        audioManager.audioSource.volume = 0.5f;
        audioManager.audioSource.Play();

        GameObject menu = Make("Menu");
        MainMenuController controller = menu.AddComponent<MainMenuController>();
        Animator animator = menu.AddComponent<Animator>();
        // The StartGame state carries a StartGame object, while ShowMenu carries none.
        animator.AddState("StartGame", new StartGame());
        animator.AddState("ShowMenu");
        AddButton("Play", menu, controller.StartGame);
        AddButton("ShowMenu", menu, controller.ShowMenu);

        ContentSwitcher switcher = Make("Content", menu).AddComponent<ContentSwitcher>();
        foreach (string panel in new[] { "Levels", "Credits" })
        {
            // Levels starts active and Credits starts hidden; each lambda captures its own
            // iteration's transform, so ShowCredits shows Credits.
            Transform shown = Make(panel, switcher.gameObject, panel == "Levels").transform;
            AddButton("Show" + panel, menu, () => switcher.Show(shown));
        }
    }

    public static void GameAR()
    {
        Camera camera = Make("Main Camera").AddComponent<Camera>();
        // The AR raycast starts from Camera.main, so this camera's position determines where taps
        // land on the added planes.
        camera.transform.position = new Vector3(0, 1, 0);
        camera.orthographicSize = 0.5f;

        GameObject sessionOrigin = Make("AR Session Origin");
        sessionOrigin.AddComponent<ARSessionOrigin>();
        sessionOrigin.AddComponent<ARRaycastManager>();
        sessionOrigin.AddComponent<ARPlaneManager>();
        GameSetup setup = sessionOrigin.AddComponent<GameSetup>();
        // Placement has no parent and starts hidden.
        setup.gamePlacement = Make("Placement", null, false);
        setup.navigationPlane = Make("NavigationPlane");
        setup.navigationPlane.AddComponent<NavMeshSurface>();
        setup.gameOriginPrefab = GameOriginPrefab();

        Selector selector = Make("Selector").AddComponent<Selector>();
        // Both selectors start hidden under the Selector object.
        selector.StartSelector = Make("StartSelector", selector.gameObject, false);
        selector.EndSelector = Make("EndSelector", selector.gameObject, false);
        selector.lineRenderer = selector.gameObject.AddComponent<LineRenderer>();

        StartIndicatorLogic indicator = Make("StartIndicator").AddComponent<StartIndicatorLogic>();
        // The arrow sits 0.12 above its parent. StartIndicatorLogic records the arrow's position
        // as its bobbing origin in Start, which runs only after the indicator is first shown.
        indicator.arrow = Make("Arrow", indicator.gameObject).transform;
        indicator.arrow.localPosition = new Vector3(0, 0.12f, 0);
        indicator.gameObject.SetActive(false);
        setup.StartIndicator = indicator.gameObject;

        GameObject canvas = Make("Canvas");
        setup.onboardingText = Make("OnboardingText", canvas).AddComponent<Text>();
        setup.onboardingText.text = "MOVE YOUR PHONE SLOWLY TO FIND THE TABLE";
        setup.MobilePhoneImage = Make("MobilePhoneImage", canvas);
        setup.MobilePhoneImage.AddComponent<Image>();
        GameMenuController menu = Make("GameMenu").AddComponent<GameMenuController>();
        setup.StartButton = AddButton("StartButton", canvas, setup.GameStart);
        // Hidden until GameSetup shows it.
        setup.StartButton.SetActive(false);
        // Pause and Resume call the same toggle.
        AddButton("Pause", canvas, menu.TogglePauseMenu);
        AddButton("Spectator", canvas, setup.SpectatorView);

        setup.PauseMenu = Make("PauseMenu", canvas, false);
        AddButton("Resume", setup.PauseMenu, menu.TogglePauseMenu);
        // This is one of two buttons named MainMenu, one in each overlay; Press picks the first
        // one that is shown.
        AddButton("MainMenu", setup.PauseMenu, menu.BackToMainMenu);

        setup.GameOverScreen = Make("GameOverScreen", canvas, false);
        // The victory and defeat containers are hidden inside GameOverScreen, which is itself
        // hidden.
        Make("Victory_Container", setup.GameOverScreen, false);
        Make("Defeat_Container", setup.GameOverScreen, false);
        Make("Slider", setup.GameOverScreen).AddComponent<Slider>();
        Make("LevelText", setup.GameOverScreen).AddComponent<Text>();
        AddButton("PlayAgain", setup.GameOverScreen, menu.PlayAgain);
        AddButton("MainMenu", setup.GameOverScreen, menu.BackToMainMenu);
    }

    private static GameObject GameOriginPrefab()
    {
        GameObject root = Make("GameOrigin");
        GameObject game = Make("Game", root);
        MainScript main = game.AddComponent<MainScript>();
        MapGenerator map = game.AddComponent<MapGenerator>();
        game.AddComponent<TeamBar>();
        main.teamcolors.Add(Blue);
        main.teamcolors.Add(Red);
        // One soldier prefab is shared by both scripts through the chained assignment.
        main.UnitPrefab = map.UnitPrefab = UnitPrefab();
        map.ms = main;
        map.tileSize = 0.1f;
        map.sideLength = 5;
        map.blockedTilesCount = 3;
        map.normalElements.Add(Tile("Grass", false));
        map.blockingElements.Add(Tile("Rock", true));
        map.towerElements.Add(TowerPrefab());
        // Removes the whole GameOrigin tree, including Game and its scripts, from the live scene,
        // so none of it updates or can be found until it is instantiated.
        EngineLoop.MakePrefab(root);
        return root;
    }

    private static GameObject Tile(string name, bool blocking)
    {
        GameObject tile = Make(name);
        tile.AddComponent<MapTile>();
        if (blocking)
        {
            // Only blocking tiles get a Renderer and an Ocludable.
            tile.AddComponent<Renderer>();
            tile.AddComponent<Ocludable>();
        }
        EngineLoop.MakePrefab(tile);
        return tile;
    }

    private static GameObject TowerPrefab()
    {
        GameObject tower = Make("Tower");
        tower.tag = "Tower";
        // EngineLoop sends OnTriggerEnter when two centres come closer than the sum of their
        // radii, so a soldier with radius 0.01 touches a tower once it is within 0.05.
        tower.AddComponent<Collider>().radius = 0.04f;
        Tower logic = tower.AddComponent<Tower>();
        GameObject label = Make("Label", tower);
        label.transform.localPosition = new Vector3(0, 0.08f, 0);
        label.AddComponent<LookAtCam>();
        logic.numberText = label.AddComponent<Text>();
        logic.numberText.text = "0";
        // The label holds both the count text and its indicator image.
        logic.counterIndicator = label.AddComponent<Image>();
        logic.flags = Make("Flags", tower).transform;
        logic.flags.gameObject.AddComponent<Renderer>();
        logic.smoke = tower.AddComponent<ParticleSystem>();
        logic.audioFight = tower.AddComponent<AudioSource>();
        logic.audioFight.clip = Clip("fight");
        // The fight sound and the flag sound have separate sources, so one can play without
        // cutting off the other.
        logic.audioFlagChanged = tower.AddComponent<AudioSource>();
        logic.audioFlagChanged.clip = Clip("flag");
        EngineLoop.MakePrefab(tower);
        return tower;
    }

    private static GameObject UnitPrefab()
    {
        GameObject unit = Make("Soldier");
        unit.tag = "Unit";
        unit.AddComponent<Collider>().radius = 0.01f;
        unit.AddComponent<NavMeshAgent>();
        GameObject body = Make("Body", unit);
        body.AddComponent<Renderer>();
        // Only the Body child is listed for team colouring.
        unit.AddComponent<Unit>().colorItems = new[] { body };
        EngineLoop.MakePrefab(unit);
        return unit;
    }

    /// <summary>
    /// Builds a GameObject; a null parent makes it a root, and active set to false hides it and,
    /// through activeInHierarchy, all of its children.
    /// </summary>
    private static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        GameObject item = new GameObject(name);
        item.transform.parent = parent?.transform;
        item.SetActive(active);
        return item;
    }

    private static GameObject AddButton(string name, GameObject parent, Action onClick)
    {
        GameObject button = Make(name, parent);
        // Each call replaces any earlier handler on this button.
        button.AddComponent<Button>().onClick = onClick;
        return button;
    }

    private static AudioClip Clip(string name)
    {
        // Only the name and length are set, and Look prints the name.
        return new AudioClip { name = name, length = 4 };
    }
}

/// <summary>
/// A button of the host's screen, pressed by name.
/// </summary>
public class Button : MonoBehaviour
{
    /// <summary>
    /// Assigned by AddButton and called by Program.Press.
    /// </summary>
    public Action onClick;
}
