/*
 * Runs the AR placement phase. Each frame, while setup is on, a ray from screen centre onto
 * detected planes moves a placement preview. The first tap fixes the map there, rebuilds the
 * navmesh, spawns the game origin and switches to gameplay music. It also resets the map for a
 * rematch and starts a match.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;

public class GameSetup : MonoBehaviour
{
    private ARSessionOrigin sessionOrigin;
    private ARRaycastManager raycastManager;
    private ARPlaneManager planeManager;
    private List<ARRaycastHit> hits;

    /// <summary>
    /// Stays true until the first tap; after that, Update does nothing.
    /// </summary>
    private bool setup = true;

    public Text onboardingText;
    public GameObject gameOriginPrefab;
    public GameObject gamePlacement;
    public GameObject navigationPlane;

    public GameObject MobilePhoneImage;

    public GameObject PauseMenu;
    public GameObject GameOverScreen;

    public GameObject StartIndicator;
    public GameObject StartButton;

    private void Start()
    {
        sessionOrigin = GetComponent<ARSessionOrigin>();
        raycastManager = GetComponent<ARRaycastManager>();
        planeManager = GetComponent<ARPlaneManager>();
        hits = new List<ARRaycastHit>();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        GameManager gm = FindObjectOfType<GameManager>();
        // The GameManager persists across scenes, so it is handed this scene's pause and game-over
        // objects on each load.
        gm.PauseMenu = PauseMenu;
        gm.GameOverScreen = GameOverScreen;
    }

    private void Update()
    {
        if (!setup)
        {
            return;
        }

        // The hint text changes once at least one plane is being tracked.
        if(planeManager.trackables.count != 0)
        {
            onboardingText.text = "TAP TO PLACE THE MAP";
            MobilePhoneImage.SetActive(false);
        }

        if (raycastManager.Raycast(new Vector2(Screen.width / 2, Screen.height / 2), hits, TrackableType.Planes))
        {
            // Only the first hit is used to pose the preview.
            Pose hitPose = hits[0].pose;

            if(!gamePlacement.activeInHierarchy)
            {
                gamePlacement.SetActive(true);
            }

            gamePlacement.transform.position = hitPose.position;
            gamePlacement.transform.rotation = hitPose.rotation;
        }
        // The tap is read as mouse button 0, which works whether or not a plane was hit this
        // frame.
        if (Input.GetMouseButtonDown(0))
        {
            setup = false;

            navigationPlane.transform.position = gamePlacement.transform.position;
            navigationPlane.transform.rotation = gamePlacement.transform.rotation;
            // The navmesh is rebuilt after the plane moves, so units path on the placed surface.
            navigationPlane.GetComponent<NavMeshSurface>().BuildNavMesh();

            Instantiate(gameOriginPrefab, gamePlacement.transform.position, gamePlacement.transform.rotation);

            gamePlacement.SetActive(false);

            AudioManager aud = FindObjectOfType<AudioManager>();
            aud.playBackground();

            onboardingText.text = "USE DRAG & DROP TO MOVE YOUR SOLDIERS TO OTHER TOWERS";
        }
    }

    public void NewMap()
    {
        MainScript ms = FindObjectOfType<MainScript>();

        // The map is regenerated first, so RandomTower below picks from the new, unowned towers.
        ms.mapGenerator.GenerateMap(ms.mapGenerator.sideLength);

        StartButton.SetActive(true);


        // Units left from the previous match are removed.
        foreach (Unit item in FindObjectsOfType<Unit>())
        {
            Destroy(item.gameObject);
        }

        foreach (Team item in ms.teamlist)
        {
            Tower t = ms.RandomTower(true);
            t.Team = item;
            if (item == ms.player)
            {
                ms.StartIndicator.transform.position = t.transform.position;
                ms.StartIndicator.SetActive(true);
                // The indicator's origin takes the tower's x and z but keeps the arrow's current
                // height.
                ms.StartIndicator.GetComponent<StartIndicatorLogic>().origin = new Vector3(t.transform.position.x, ms.StartIndicator.GetComponent<StartIndicatorLogic>().arrow.position.y, t.transform.position.z);
            }
        }
    }

    public void GameStart()
    {
        StartButton.SetActive(false);
        onboardingText.gameObject.SetActive(false);
        MainScript ms = FindObjectOfType<MainScript>();
        ms.StartGame();
    }


    public void SpectatorView()
    {
        MainScript ms = FindObjectOfType<MainScript>();
        ms.spectator = !ms.spectator;
    }
    
}
