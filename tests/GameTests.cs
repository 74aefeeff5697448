using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game from the start's own scenes through the stand-in's frame loop and input.
/// </summary>
public class GameTests
{
    public GameTests()
    {
        File.Delete("PlayerPrefs.txt");
        Program.Start();
        Random.InitState(5);
    }

    private static GameObject Shown(string name)
    {
        return Object.FindObjectsOfType<Transform>().FirstOrDefault(item => item.gameObject.name == name)?.gameObject;
    }

    private static MainScript PlaceMap()
    {
        Program.Press("Play");
        Program.Plane(new Vector3(0, 0, 0));
        Program.Drag(540, 960, 540, 960);
        Program.Wait(2.1f);
        return Object.FindObjectOfType<MainScript>();
    }

    private static MainScript StartMatch()
    {
        MainScript main = PlaceMap();
        Program.Press("StartButton");
        return main;
    }

    private static Tower[] Towers(MainScript main, Team team)
    {
        return main.mapGenerator.towers.Select(item => item.GetComponent<Tower>()).Where(tower => tower.Team == team).ToArray();
    }

    private static void Drag(Tower from, Tower to)
    {
        Vector3 start = Camera.main.WorldToScreenPoint(from.transform.position);
        Vector3 end = Camera.main.WorldToScreenPoint(to.transform.position);
        Program.Drag(start.x, start.y, end.x, end.y);
    }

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
        Assert.NotNull(Shown("Credits"));
        Assert.Null(Shown("Levels"));
        ContentSwitcher switcher = Object.FindObjectOfType<ContentSwitcher>();
        switcher.Show(switcher.transform.parent);
        Assert.Null(Shown("Credits"));
        Program.Press("Play");
        Assert.NotNull(Object.FindObjectOfType<GameSetup>());
        Assert.Null(Object.FindObjectOfType<MainMenuController>());
    }

    [Fact]
    public void MusicCrossfadesAndOneOfEachManagerSurvives()
    {
        AudioSource music = Object.FindObjectOfType<AudioManager>().audioSource;
        Assert.Equal("menuloop", music.clip.name);
        PlaceMap();
        Assert.Equal("backgroundloop", music.clip.name);
        Assert.Equal(0.5f, music.volume, 3);
        Program.Press("Pause");
        Program.Press("MainMenu");
        Program.Wait(2.1f);
        Assert.Equal("menuloop", music.clip.name);
        Assert.True(music.isPlaying);
        Assert.Same(music, Assert.Single(Object.FindObjectsOfType<AudioManager>()).audioSource);
        Assert.Single(Object.FindObjectsOfType<GameManager>());
    }

    [Fact]
    public void PlacementFollowsThePlaneAndATapPlacesTheMap()
    {
        Program.Press("Play");
        Text onboarding = Shown("OnboardingText").GetComponent<Text>();
        Assert.NotNull(Shown("MobilePhoneImage"));
        Program.Plane(new Vector3(0.3f, -0.2f, 0));
        Assert.Equal("TAP TO PLACE THE MAP", onboarding.text);
        Assert.Null(Shown("MobilePhoneImage"));
        Assert.Equal(-0.2f, Shown("Placement").transform.position.y, 3);
        Program.Drag(100, 100, 100, 100);
        Assert.Null(Shown("Placement"));
        Assert.Equal(-0.2f, Shown("NavigationPlane").transform.position.y, 3);
        Assert.Equal(-0.2f, Object.FindObjectOfType<MainScript>().transform.parent.position.y, 3);
        Assert.Equal("USE DRAG & DROP TO MOVE YOUR SOLDIERS TO OTHER TOWERS", onboarding.text);
    }

    [Fact]
    public void MapIsABorderedGridWithOneTowerPerSide()
    {
        MainScript main = PlaceMap();
        MapGenerator map = main.mapGenerator;
        Transform[] tiles = map.GetComponentsInChildren<MapTile>().Select(tile => tile.transform).Concat(map.towers.Select(tower => tower.transform)).ToArray();
        Assert.Equal(81, tiles.Length);
        Assert.Equal(56 + 3, map.GetComponentsInChildren<Ocludable>().Length);
        Assert.Equal(-0.4f, tiles.Min(tile => tile.position.x), 3);
        Assert.Equal(0.4f, tiles.Max(tile => tile.position.z), 3);
        Assert.Equal(5, map.towers.Count);
        for (int i = 0; i < 5; i++)
        {
            Assert.EndsWith("__" + i, map.towers[i].name);
            Assert.Same(main, map.towers[i].GetComponent<Tower>().mainscript);
        }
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
        Assert.Equal(own.transform.position.x, main.StartIndicator.transform.position.x);
        Assert.NotNull(Shown("StartIndicator"));
        Assert.NotNull(Shown("StartButton"));
    }

    [Fact]
    public void StartButtonStartsTheMatch()
    {
        MainScript main = PlaceMap();
        Assert.False(main.gameActive);
        Program.Press("StartButton");
        Assert.True(main.gameActive);
        Assert.Null(Shown("StartButton"));
        Assert.Null(Shown("OnboardingText"));
    }

    [Fact]
    public void TowersGrowOneSoldierPerSpeedSecondsUpToTheirMaximum()
    {
        MainScript main = StartMatch();
        main.teamlist[1].active = false;
        Tower own = Towers(main, main.player)[0];
        Program.Wait(3.5f);
        Assert.Equal(3, own.counter);
        Assert.Equal("3", own.numberText.text);
        Assert.Equal(0.03f, own.counterIndicator.fillAmount, 3);
        own.towerMax = 4;
        Program.Wait(3.5f);
        Assert.Equal(4, own.counter);
    }

    [Fact]
    public void DraggingFromAnOwnTowerSendsHalfItsSoldiers()
    {
        MainScript main = StartMatch();
        main.teamlist[1].active = false;
        Tower own = Towers(main, main.player)[0];
        Tower target = Towers(main, null)[0];
        own.counter = 7;
        Vector3 start = Camera.main.WorldToScreenPoint(own.transform.position);
        Vector3 end = Camera.main.WorldToScreenPoint(target.transform.position);
        Program.Touch(TouchPhase.Began, start.x, start.y);
        Assert.NotNull(Shown("StartSelector"));
        Assert.Null(Shown("StartIndicator"));
        Program.Touch(TouchPhase.Moved, end.x, end.y);
        Assert.Equal(target.transform.position.x, Shown("EndSelector").transform.position.x);
        Program.Touch(TouchPhase.Ended, end.x, end.y);
        Assert.Equal(3, own.counter);
        Assert.Equal(3, Object.FindObjectsOfType<Unit>().Count(unit => unit.Target == target.transform));
    }

    [Fact]
    public void SoldiersWalkInTheirColourAndTakeAnEmptyTower()
    {
        MainScript main = StartMatch();
        main.teamlist[1].active = false;
        Tower own = Towers(main, main.player)[0];
        Tower target = Towers(main, null)[0];
        own.counter = 7;
        Drag(own, target);
        Unit unit = Object.FindObjectsOfType<Unit>()[0];
        Assert.Equal(Scenes.Blue, unit.colorItems[0].GetComponent<Renderer>().material.color);
        float distance = Vector3.Distance(unit.transform.position, target.transform.position);
        Program.Wait(0.5f);
        Assert.True(Vector3.Distance(unit.transform.position, target.transform.position) < distance);
        Program.Wait(6);
        Assert.Empty(Object.FindObjectsOfType<Unit>());
        Assert.Same(main.player, target.Team);
        Assert.True(target.counter >= 3);
        Assert.True(target.audioFlagChanged.isPlaying);
        Assert.Equal(Scenes.Blue, target.flags.GetComponent<Renderer>().material.color);
    }

    [Fact]
    public void ArrivingSoldiersFightAnEnemyReinforceTheirOwnAndPassOthers()
    {
        MainScript main = StartMatch();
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
        Assert.Equal(4, own.counter);
        Assert.Equal(6, foe.counter);
        Assert.True(foe.smoke.emission.enabled);
        Assert.True(foe.audioFight.isPlaying);
        second.counter = 2;
        Drag(own, second);
        Assert.Equal(2, own.counter);
        Assert.Equal(4, second.counter);
    }

    [Fact]
    public void ComputerAttacksWithChanceAggressiveness()
    {
        MainScript main = StartMatch();
        Team enemy = main.teamlist[1];
        enemy.aggressiveness = 0;
        main.player.aggressiveness = 1;
        Program.Wait(4);
        Assert.Empty(Object.FindObjectsOfType<Unit>());
        enemy.aggressiveness = 1;
        Program.Wait(2);
        Assert.NotEmpty(Object.FindObjectsOfType<Unit>());
        Assert.All(Object.FindObjectsOfType<Unit>(), unit => Assert.Same(enemy, unit.Team));
    }

    [Fact]
    public void NoFoeTowerLeftIsAVictory()
    {
        MainScript main = StartMatch();
        CaptureAll(main, main.teamlist[1], main.player);
        Assert.False(main.gameActive);
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(Shown("Victory_Container"));
        Assert.Null(Shown("Defeat_Container"));
        Assert.Equal(2, Shown("Slider").GetComponent<Slider>().maxValue);
        Assert.Equal("2 MORE VICTORIES TO REACH LEVEL 2", Shown("LevelText").GetComponent<Text>().text);
    }

    [Fact]
    public void NoPlayerTowerLeftIsADefeat()
    {
        MainScript main = StartMatch();
        CaptureAll(main, main.player, main.teamlist[1]);
        Assert.False(main.gameActive);
        Assert.NotNull(Shown("Defeat_Container"));
        Assert.Null(Shown("Victory_Container"));
        Assert.Equal("1 MORE VICTORY TO REACH LEVEL 1", Shown("LevelText").GetComponent<Text>().text);
    }

    [Fact]
    public void WinsRaiseTheLevelWhichIsSavedOnLevelUpAndReadAtStart()
    {
        PlaceMap();
        GameManager manager = Object.FindObjectOfType<GameManager>();
        manager.GameOver(true);
        Assert.Equal(1, PlayerPrefs.GetInt("Level"));
        manager.GameOver(true);
        Assert.Equal((1, 1), (manager.playerLevel, manager.playerWonMatches));
        Assert.Equal(0, PlayerPrefs.GetInt("WonMatches"));
        Assert.Equal("1 MORE VICTORY TO REACH LEVEL 2", Shown("LevelText").GetComponent<Text>().text);
        manager.GameOver(true);
        Assert.Equal((2, 0), (manager.playerLevel, manager.playerWonMatches));
        Program.Start();
        Program.Wait(0.1f);
        Assert.Equal(2, Object.FindObjectOfType<GameManager>().playerLevel);
    }

    [Fact]
    public void PauseStopsTimeAndHalvesTheMusicUntilResumed()
    {
        MainScript main = StartMatch();
        Tower own = Towers(main, main.player)[0];
        AudioSource music = Object.FindObjectOfType<AudioManager>().audioSource;
        Program.Press("Pause");
        Assert.Equal(0, Time.timeScale);
        Assert.NotNull(Shown("PauseMenu"));
        Assert.Equal(0.25f, music.volume, 3);
        Program.Wait(2);
        Assert.Equal(0, own.counter);
        Program.Press("Resume");
        Assert.Equal(1, Time.timeScale);
        Assert.Null(Shown("PauseMenu"));
        Assert.Equal(0.5f, music.volume, 3);
    }

    [Fact]
    public void PlayAgainBuildsANewMapWithOneTowerPerTeam()
    {
        MainScript main = StartMatch();
        main.teamlist[1].aggressiveness = 1;
        Program.Wait(3);
        GameObject oldTower = main.mapGenerator.towers[0];
        CaptureAll(main, main.teamlist[1], main.player);
        Program.Press("PlayAgain");
        Assert.DoesNotContain(oldTower, main.mapGenerator.towers);
        Assert.Empty(Object.FindObjectsOfType<Unit>());
        Assert.Equal(5, Object.FindObjectsOfType<Tower>().Length);
        Tower own = Assert.Single(Towers(main, main.player));
        Assert.Single(Towers(main, main.teamlist[1]));
        Program.Wait(0.1f);
        Transform arrow = Shown("StartIndicator").GetComponent<StartIndicatorLogic>().arrow;
        Assert.Equal(own.transform.position.x, arrow.position.x, 3);
        Assert.Equal(own.transform.position.z, arrow.position.z, 3);
        Assert.NotNull(Shown("StartButton"));
        Assert.Null(Shown("GameOverScreen"));
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void BackToTheMenuFromTheGameOverScreen()
    {
        MainScript main = StartMatch();
        CaptureAll(main, main.player, main.teamlist[1]);
        Program.Press("MainMenu");
        Program.Wait(2.1f);
        Assert.NotNull(Object.FindObjectOfType<MainMenuController>());
        Assert.Null(Object.FindObjectOfType<MainScript>());
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("menuloop", Object.FindObjectOfType<AudioManager>().audioSource.clip.name);
    }

    [Fact]
    public void SpectatorLetsThePlayersSidePlayByItself()
    {
        MainScript main = StartMatch();
        main.teamlist[1].active = false;
        main.player.aggressiveness = 1;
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
        Assert.All(Enumerable.Range(0, 50), _ => Assert.Null(main.RandomTower(true).Team));
        Assert.Contains(Enumerable.Range(0, 50), _ => main.RandomTower().Team != null);
    }

    [Fact]
    public void LabelsFaceTheCameraAndBlockingTilesDrawAfterTransparentGeometry()
    {
        MainScript main = PlaceMap();
        Transform label = main.mapGenerator.towers[0].GetComponent<Tower>().numberText.transform;
        Vector3 toCamera = Camera.main.transform.position - label.position;
        float expected = (System.MathF.Atan2(toCamera.x, toCamera.z) * 180 / System.MathF.PI + 360 + 180) % 360;
        Assert.Equal(new Vector3(0, expected, 0), label.rotation.eulerAngles);
        Assert.All(main.mapGenerator.GetComponentsInChildren<Ocludable>(), tile => Assert.Equal(3002, tile.GetComponent<Renderer>().material.renderQueue));
    }
}
