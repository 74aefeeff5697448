/*
 * Drives the game through Program's entry points and checks what players would see: menus, placing
 * the map, tower growth, soldier moves, the computer side, victory and defeat, saving, and
 * pausing. The constructor runs before each test: it deletes PlayerPrefs.txt, calls Program.Start,
 * and seeds Random with 2 so random picks repeat from run to run. The helpers drive play. PlaceMap
 * presses Play, reports a plane, and sends a drag that starts and ends at one point. Drag turns
 * two towers into screen points through the main camera. Parallel runs are off because EngineLoop
 * keeps the scene, coroutines and destroyed list in static fields that every test shares.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so this reset runs every time. The file is
    /// deleted before Program.Start, and the seed is set after it, so the random sequence starts
    /// fresh where the test's own play begins.
    /// </summary>
    public GameTests()
    {
        File.Delete("PlayerPrefs.txt");
        Program.Start();
        Random.InitState(2);
    }

    /// <summary>
    /// FindObjectsOfType skips objects that are not active in the hierarchy, so null means hidden
    /// or gone. When names repeat, the first match in scene order wins.
    /// </summary>
    private static GameObject Shown(string name)
    {
        return Object.FindObjectsOfType<Transform>().FirstOrDefault(item => item.gameObject.name == name)?.gameObject;
    }

    /// <summary>
    /// The drag starts and ends at one point, so it acts as a tap. The lookup comes after a 2.1
    /// second wait. With start set, StartButton is also pressed, which the
    /// StartButtonStartsTheMatch test shows makes gameActive true.
    /// </summary>
    private static MainScript PlaceMap(bool start = false)
    {
        Program.Press("Play");
        Program.Plane(new Vector3(0, 0, 0));
        Program.Drag(540, 960, 540, 960);
        Program.Wait(2.1f);
        if (start)
        {
            Program.Press("StartButton");
        }
        return Object.FindObjectOfType<MainScript>();
    }

    /// <summary>
    /// A null team selects the towers whose Team is null, which the tests use as unowned targets.
    /// </summary>
    private static Tower[] Towers(MainScript main, Team team)
    {
        return main.mapGenerator.towers.Select(item => item.GetComponent<Tower>()).Where(tower => tower.Team == team).ToArray();
    }

    /// <summary>
    /// Only x and y of the projected point are used, as touch coordinates.
    /// </summary>
    private static Vector3 Screen(Tower tower)
    {
        return Camera.main.WorldToScreenPoint(tower.transform.position);
    }

    private static void Drag(Tower from, Tower to)
    {
        Program.Drag(Screen(from).x, Screen(from).y, Screen(to).x, Screen(to).y);
    }

    /// <summary>
    /// Ownership is changed directly, with no soldiers sent, and the 1.1 second wait comes before
    /// callers check the end screens.
    /// </summary>
    private static void CaptureAll(MainScript main, Team from, Team to)
    {
        foreach (Tower tower in Towers(main, from))
        {
            tower.Team = to;
        }
        Program.Wait(1.1f);
    }

    [Fact]
    public void MainMenuShowsPanelsAndPlayLoadsTheArScene()
    {
        Program.Press("ShowMenu");
        Assert.True(Object.FindObjectOfType<Animator>().GetCurrentAnimatorStateInfo(0).IsName("ShowMenu"));
        Program.Press("ShowCredits");
        // After ShowCredits, Levels must be hidden and Credits shown; the tuple checks both in one
        // assertion.
        Assert.Equal((null, true), (Shown("Levels"), Shown("Credits") != null));
        ContentSwitcher switcher = Object.FindObjectOfType<ContentSwitcher>();
        switcher.Show(switcher.transform.parent);
        Assert.Null(Shown("Credits"));
        // The AR scene is recognised by the GameSetup found after Play.
        Program.Press("Play");
        Assert.NotNull(Object.FindObjectOfType<GameSetup>());
    }

    [Fact]
    public void MusicCrossfadesAndBackToTheMenuKeepsOneOfEachManager()
    {
        AudioSource music = Object.FindObjectOfType<AudioManager>().audioSource;
        PlaceMap();
        Assert.Equal(("backgroundloop", 0.5f), (music.clip.name, music.volume));
        Program.Press("Pause");
        Program.Press("MainMenu");
        Program.Wait(2.1f);
        Assert.NotNull(Object.FindObjectOfType<MainMenuController>());
        Assert.Equal(("menuloop", 1f), (music.clip.name, Time.timeScale));
        // The same AudioSource, and a single AudioManager and GameManager after returning to the
        // menu, mean that no duplicate managers were built.
        Assert.Same(music, Assert.Single(Object.FindObjectsOfType<AudioManager>()).audioSource);
        Assert.Single(Object.FindObjectsOfType<GameManager>());
    }

    [Fact]
    public void PlacementFollowsThePlaneAndATapPlacesTheMap()
    {
        Program.Press("Play");
        Text onboarding = Shown("OnboardingText").GetComponent<Text>();
        Assert.NotNull(Shown("MobilePhoneImage"));
        // The plane sits at height -0.2 and off centre in x, and the placement marker, navigation
        // plane and map parent are all checked at that height to three decimals.
        Program.Plane(new Vector3(0.3f, -0.2f, 0));
        Assert.Equal(("TAP TO PLACE THE MAP", null), (onboarding.text, Shown("MobilePhoneImage")));
        Assert.Equal(-0.2f, Shown("Placement").transform.position.y, 3);
        // A one-point drag at (100, 100), far from the screen centre, still places the map.
        Program.Drag(100, 100, 100, 100);
        Assert.Null(Shown("Placement"));
        Assert.Equal(-0.2f, Shown("NavigationPlane").transform.position.y, 3);
        Assert.Equal(-0.2f, Object.FindObjectOfType<MainScript>().transform.parent.position.y, 3);
        Assert.Equal("USE DRAG & DROP TO MOVE YOUR SOLDIERS TO OTHER TOWERS", onboarding.text);
    }

    [Fact]
    public void MapIsABorderedGridWithOneTowerPerSide()
    {
        MapGenerator map = PlaceMap().mapGenerator;
        Transform[] tiles = map.GetComponentsInChildren<MapTile>().Select(tile => tile.transform).Concat(map.towers.Select(tower => tower.transform)).ToArray();
        // The 81 transforms are MapTile children plus the five towers, as in a 9 × 9 grid; the
        // edges at -0.4 in x and 0.4 in z are checked separately below.
        Assert.Equal((81, 56 + 3, 5), (tiles.Length, map.GetComponentsInChildren<Ocludable>().Length, map.towers.Count));
        Assert.Equal(-0.4f, tiles.Min(tile => tile.position.x), 3);
        Assert.Equal(0.4f, tiles.Max(tile => tile.position.z), 3);
        // Each tower's name ends in "__" and its index in the towers list; for example, the third
        // tower ends in "__2".
        Assert.All(map.towers, tower => Assert.EndsWith("__" + map.towers.IndexOf(tower), tower.name));
        Assert.All(map.towers, tower => Assert.Same(map.ms, tower.GetComponent<Tower>().mainscript));
    }

    [Fact]
    public void EachTeamStartsWithOneTowerAndTheIndicatorOverThePlayers()
    {
        MainScript main = PlaceMap();
        Assert.Equal(new[] { "Player", "Enemy" }, main.teamlist.Select(team => team.teamName));
        Tower own = Assert.Single(Towers(main, main.player));
        Tower foe = Assert.Single(Towers(main, main.teamlist[1]));
        Assert.Equal(Scenes.Blue, own.flags.GetComponent<Renderer>().material.color);
        Assert.Equal(Scenes.Red, foe.flags.GetComponent<Renderer>().material.color);
        // Only x is compared, so the indicator only has to line up with the player's single tower
        // in that axis.
        Assert.Equal(own.transform.position.x, Shown("StartIndicator").transform.position.x);
        Assert.NotNull(Shown("StartButton"));
    }

    [Fact]
    public void StartButtonStartsTheMatch()
    {
        MainScript main = PlaceMap();
        Assert.False(main.gameActive);
        Program.Press("StartButton");
        Assert.True(main.gameActive);
        // The ?? makes one assertion cover both objects: the result is null only when StartButton
        // and OnboardingText are both hidden.
        Assert.Null(Shown("StartButton") ?? Shown("OnboardingText"));
    }

    [Fact]
    public void TowersGrowOneSoldierPerSpeedSecondsUpToTheirMaximum()
    {
        MainScript main = PlaceMap(true);
        // The enemy is switched off so that only growth changes the player's counter.
        main.teamlist[1].active = false;
        Tower own = Towers(main, main.player)[0];
        Program.Wait(3.5f);
        Assert.Equal(("3", 0.03f), (own.numberText.text, own.counterIndicator.fillAmount));
        // Another 3.5 seconds at the first rate (3 soldiers in 3.5 seconds) would pass 4, so a
        // count of exactly 4 shows that growth stops at the maximum.
        own.towerMax = 4;
        Program.Wait(3.5f);
        Assert.Equal(4, own.counter);
    }

    [Fact]
    public void DraggingFromAnOwnTowerSendsHalfItsSoldiers()
    {
        MainScript main = PlaceMap(true);
        main.teamlist[1].active = false;
        Tower own = Towers(main, main.player)[0];
        Tower target = Towers(main, null)[0];
        Tower foe = Towers(main, main.teamlist[1])[0];
        own.counter = 7;
        foe.counter = 4;
        // A drag from the foe's tower must leave it at 4, because the player cannot send from a
        // tower it does not own.
        Drag(foe, target);
        Assert.Equal(4, foe.counter);
        // The touch phases are sent one at a time to check the selectors in between: Began on the
        // player's tower shows StartSelector and hides StartIndicator, and Moved puts EndSelector
        // over the target.
        Program.Touch(TouchPhase.Began, Screen(own).x, Screen(own).y);
        Assert.Equal((true, null), (Shown("StartSelector") != null, Shown("StartIndicator")));
        Program.Touch(TouchPhase.Moved, Screen(target).x, Screen(target).y);
        Assert.Equal(target.transform.position.x, Shown("EndSelector").transform.position.x);
        Program.Touch(TouchPhase.Ended, Screen(target).x, Screen(target).y);
        // Once the tower is handed to the foe's team, a later drag that starts at (5, 5), away
        // from every tower, must not send anything more.
        own.Team = foe.Team;
        Program.Drag(5, 5, Screen(target).x, Screen(target).y);
        // Halving 7 sends 3 and keeps 4, so exactly 3 units head for the target.
        Assert.Equal(4, own.counter);
        Assert.Equal(3, Object.FindObjectsOfType<Unit>().Count(unit => unit.Target == target.transform));
    }

    [Fact]
    public void SoldiersWalkInTheirColourAndTakeAnEmptyTower()
    {
        MainScript main = PlaceMap(true);
        main.teamlist[1].active = false;
        Tower own = Towers(main, main.player)[0];
        Tower target = Towers(main, null)[0];
        own.counter = 7;
        Drag(own, target);
        Unit unit = Object.FindObjectsOfType<Unit>()[0];
        Assert.Equal(Scenes.Blue, unit.colorItems[0].GetComponent<Renderer>().material.color);
        float distance = Vector3.Distance(unit.transform.position, target.transform.position);
        // Half a second must bring the unit closer. The six seconds after that leave no units, and
        // the neutral target then belongs to the player, with its flag sound playing and its flag
        // blue.
        Program.Wait(0.5f);
        Assert.True(Vector3.Distance(unit.transform.position, target.transform.position) < distance);
        Program.Wait(6);
        Assert.Empty(Object.FindObjectsOfType<Unit>());
        Assert.Equal((main.player, true), (target.Team, target.audioFlagChanged.isPlaying));
        Assert.Equal(Scenes.Blue, target.flags.GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void ArrivingSoldiersFightAnEnemyReinforceTheirOwnAndPassOthers()
    {
        MainScript main = PlaceMap(true);
        Team enemy = main.teamlist[1];
        enemy.active = false;
        main.player.speed = enemy.speed = 100;
        Tower own = Towers(main, main.player)[0];
        Tower foe = Towers(main, enemy)[0];
        Tower second = Towers(main, null)[0];
        second.Team = main.player;
        own.counter = 8;
        foe.counter = 10;
        Drag(own, foe);
        // The player's 8 halve to 4, and those 4 take the foe's 10 down to 6. No Wait comes
        // between the drag and the check, and the smoke and the fight sound must both be on.
        Assert.Equal((4, 6, true, true), (own.counter, foe.counter, foe.smoke.emission.enabled, foe.audioFight.isPlaying));
        second.counter = 2;
        Drag(own, second);
        // The remaining 4 halve again: 2 stay, and 2 join the second tower's 2, which gives 4.
        Assert.Equal((2, 4), (own.counter, second.counter));
    }

    [Fact]
    public void ComputerAttacksWithChanceAggressiveness()
    {
        MainScript main = PlaceMap(true);
        Team enemy = main.teamlist[1];
        enemy.aggressiveness = 0;
        main.player.aggressiveness = 1;
        // Every tower must still be at 4, so the player's aggressiveness of 1 sends nothing here.
        // The SpectatorLetsThePlayersSidePlayByItself test shows that same setting sending units
        // once spectator mode is on.
        Program.Wait(4);
        Assert.All(Towers(main, main.player).Concat(Towers(main, enemy)), tower => Assert.Equal(4, tower.counter));
        enemy.aggressiveness = 1;
        // Up to 90 waits of 0.03 seconds, about 2.7 seconds in all, for a unit to appear; every
        // unit then found must belong to the enemy.
        Assert.Contains(Enumerable.Range(0, 90), _ =>
        {
            Program.Wait(0.03f);
            return Object.FindObjectsOfType<Unit>().Length > 0;
        });
        Assert.All(Object.FindObjectsOfType<Unit>(), unit => Assert.Same(enemy, unit.Team));
    }

    [Fact]
    public void NoFoeTowerLeftIsAVictoryAndNoOwnTowerADefeat()
    {
        MainScript main = PlaceMap(true);
        CaptureAll(main, main.teamlist[1], main.player);
        // Victory ends the match, sets time scale to 0 and shows only Victory_Container. The
        // slider maximum of 2 matches the label's count of wins still needed for level 2.
        Assert.Equal((false, 0f, null), (main.gameActive, Time.timeScale, Shown("Defeat_Container")));
        Assert.Equal((true, 2f), (Shown("Victory_Container") != null, Shown("Slider").GetComponent<Slider>().maxValue));
        Assert.Equal("2 MORE VICTORIES TO REACH LEVEL 2", Shown("LevelText").GetComponent<Text>().text);
        Program.Press("PlayAgain");
        Program.Press("StartButton");
        // After PlayAgain and StartButton, handing the player's towers to the enemy must show the
        // defeat screen instead.
        CaptureAll(main, main.player, main.teamlist[1]);
        Assert.Equal((null, true), (Shown("Victory_Container"), Shown("Defeat_Container") != null));
    }

    [Fact]
    public void WinsRaiseTheLevelAndBothAreSavedAndReadAtStart()
    {
        PlaceMap();
        GameManager manager = Object.FindObjectOfType<GameManager>();
        // GameOver is called directly. The first win stores Level 1, the second leaves level 1
        // with one won match saved, and the third reaches level 2, which a fresh Program.Start
        // must read back.
        manager.GameOver(true);
        Assert.Equal(1, PlayerPrefs.GetInt("Level"));
        manager.GameOver(true);
        Assert.Equal((1, 1, 1), (manager.playerLevel, manager.playerWonMatches, PlayerPrefs.GetInt("WonMatches")));
        Assert.Equal("1 MORE VICTORY TO REACH LEVEL 2", Shown("LevelText").GetComponent<Text>().text);
        manager.GameOver(true);
        Program.Start();
        Assert.Equal(2, Object.FindObjectOfType<GameManager>().playerLevel);
    }

    [Fact]
    public void PauseStopsTimeAndHalvesTheMusicUntilResumed()
    {
        MainScript main = PlaceMap(true);
        AudioSource music = Object.FindObjectOfType<AudioManager>().audioSource;
        Program.Press("Pause");
        Program.Wait(2);
        // Two paused seconds leave the starting tower at 0 with time scale 0, and the music at
        // half of 0.5, which is 0.25.
        Assert.Equal((0f, 0.25f, 0, true), (Time.timeScale, music.volume, Towers(main, main.player)[0].counter, Shown("PauseMenu") != null));
        Program.Press("Resume");
        Assert.Equal((1f, 0.5f, null), (Time.timeScale, music.volume, Shown("PauseMenu")));
    }

    [Fact]
    public void PlayAgainBuildsANewMapWithOneTowerPerTeam()
    {
        MainScript main = PlaceMap(true);
        main.teamlist[1].aggressiveness = 1;
        // Three seconds at full enemy aggressiveness come before the reset, whose result must
        // include no units.
        Program.Wait(3);
        GameObject oldTower = main.mapGenerator.towers[0];
        CaptureAll(main, main.teamlist[1], main.player);
        Program.Press("PlayAgain");
        Assert.DoesNotContain(oldTower, main.mapGenerator.towers);
        // Only the five towers of the new map may remain, one per team owned.
        Assert.Equal((0, 5), (Object.FindObjectsOfType<Unit>().Length, Object.FindObjectsOfType<Tower>().Length));
        Tower own = Assert.Single(Towers(main, main.player));
        Assert.Single(Towers(main, main.teamlist[1]));
        // After 0.1 seconds, the Arrow must sit at the player's new tower in x and z, to three
        // decimals.
        Program.Wait(0.1f);
        Assert.Equal(own.transform.position.x, Shown("Arrow").transform.position.x, 3);
        Assert.Equal(own.transform.position.z, Shown("Arrow").transform.position.z, 3);
        Assert.Equal((true, null, 1f), (Shown("StartButton") != null, Shown("GameOverScreen"), Time.timeScale));
    }

    [Fact]
    public void SpectatorLetsThePlayersSidePlayByItself()
    {
        MainScript main = PlaceMap(true);
        main.teamlist[1].active = false;
        main.player.aggressiveness = 1;
        // In spectator mode, the player's side, set to aggressiveness 1, must send units on its
        // own within 3 seconds; a second press turns spectator mode off.
        Program.Press("Spectator");
        Program.Wait(3);
        Assert.Contains(Object.FindObjectsOfType<Unit>(), unit => unit.Team == main.player);
        Program.Press("Spectator");
        Assert.False(main.spectator);
    }

    [Fact]
    public void RandomTowerWithOnlyFreeSkipsOwnedTowers()
    {
        MainScript main = PlaceMap();
        // With the seed fixed, 50 calls of RandomTower(true) must all give unowned towers, and 50
        // default calls must give an owned tower at least once.
        Assert.All(Enumerable.Range(0, 50), _ => Assert.Null(main.RandomTower(true).Team));
        Assert.Contains(Enumerable.Range(0, 50), _ => main.RandomTower().Team != null);
    }

    [Fact]
    public void LabelsFaceTheCameraAndBlockingTilesDrawAfterTransparentGeometry()
    {
        MapGenerator map = PlaceMap().mapGenerator;
        Transform label = map.towers[0].GetComponent<Tower>().numberText.transform;
        Vector3 toCamera = Camera.main.transform.position - label.position;
        // The label's expected yaw is the heading from the label to the camera in degrees, plus
        // 540, modulo 360, which turns it half round and keeps it within 0 to 360. For example, a
        // heading of 30 gives 570 % 360 = 210.
        float expected = (System.MathF.Atan2(toCamera.x, toCamera.z) * 180 / System.MathF.PI + 540) % 360;
        Assert.Equal(new Vector3(0, expected, 0), label.rotation.eulerAngles);
        // The queue of 3002 is two past Unity's transparent queue of 3000, so these tiles draw
        // after transparent geometry.
        Assert.All(map.GetComponentsInChildren<Ocludable>(), tile => Assert.Equal(3002, tile.GetComponent<Renderer>().material.renderQueue));
    }
}
