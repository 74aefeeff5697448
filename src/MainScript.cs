/*
 * Core match loop. Start builds the map and two teams and gives each a random free tower. Once
 * gameActive is set, touch drags from a player tower to another tower send half its garrison.
 * Every second, computer teams may attack, and win or loss is checked. Selection state lives in
 * lastSelected and is drawn through the Selector's markers and line.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.AI;

public class MainScript : MonoBehaviour
{
    public MapGenerator mapGenerator;

    private GameManager gameManager;

    public List<Color> teamcolors = new List<Color>();

    public GameObject UnitPrefab;

    public GameObject indicator;

    public TeamBar teamBar;

    public Tower lastSelected = null;
    public List<Team> teamlist = new List<Team>();

    public Team player;

    /// <summary>
    /// Together these run UpdateTeamActions about once per second; leftover time beyond the
    /// interval is discarded on reset.
    /// </summary>
    private float timer;
    private float updateInterval = 1f;

    public bool spectator = false;
    public bool gameActive = false;

    public Selector selector;
    public GameObject StartIndicator;

    // Start is called before the first frame update
    void Start()
    {
        mapGenerator = gameObject.GetComponent<MapGenerator>();

        mapGenerator.GenerateMap(mapGenerator.sideLength);

        gameManager = FindObjectOfType<GameManager>();

        FindObjectOfType<GameSetup>().StartButton.SetActive(true);

        selector = FindObjectOfType<Selector>();

        StartIndicator = FindObjectOfType<GameSetup>().StartIndicator;

        Team t1 = new Team();
        t1.teamName = "Player";
        t1.teamID = 0;
        // teamcolors is indexed by teamID, so it needs at least two entries.
        t1.teamColor = teamcolors[t1.teamID];
        teamlist.Add(t1);
        player = t1;

        Team t2 = new Team();
        t2.teamName = "Enemy";
        t2.teamID = 1;
        t2.teamColor = teamcolors[t2.teamID];
        teamlist.Add(t2);

        Debug.Log(t1.teamName);

        foreach (Team item in teamlist)
        {
            Tower tower = RandomTower(true);
            tower.Team = item;
            if (item == player)
            {
                StartIndicator.transform.position = tower.transform.position;
                StartIndicator.SetActive(true);
            }
        }

        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    /// <summary>
    /// Picks a tower uniformly. With onlyFree it retries recursively until it hits one with no
    /// team, so it needs at least one unowned tower to return.
    /// </summary>
    public Tower RandomTower(bool onlyFree = false)
    {
        Tower t = mapGenerator.towers[Random.Range(0, mapGenerator.towers.Count)].GetComponent<Tower>();
        if (onlyFree && t.Team != null)
        {
            t = RandomTower(true);
        }
        return t;
    }
    // Update is called once per frame
    void Update()
    {
        // Nothing responds to touch or runs AI until StartGame sets this flag.
        if (!gameActive) { return;  }

        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);



            if(touch.phase == TouchPhase.Began)
            {
                // Each new touch clears the previous selection; only touching a player-owned tower
                // sets it again.
                lastSelected = null;

                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(touch.position);

                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.collider.tag == "Tower")
                    {
                        Tower t = hit.collider.gameObject.GetComponent<Tower>();
                        if (t.Team == player)
                        {
                            lastSelected = t;
                            StartIndicator.SetActive(false);

                            selector.StartSelector.SetActive(true);
                            selector.StartSelector.transform.position = hit.transform.position;

                            // Both line ends start on the tower, giving a zero-length line until
                            // the finger moves.
                            selector.lineRenderer.SetPosition(0, hit.transform.position);
                            selector.lineRenderer.SetPosition(1, hit.transform.position);

                        }
                        else
                        {
                            lastSelected = null;
                        }
                    }
                    else
                    {
                        lastSelected = null;
                    }
                }
            }


            if (touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
            {

                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(touch.position);

                if (Physics.Raycast(ray, out hit))
                {
                    // The line end snaps to a tower's centre only when a selection exists;
                    // otherwise it follows the exact hit point.
                    if (hit.collider.tag == "Tower" && lastSelected != null)
                    {
                        selector.EndSelector.SetActive(true);
                        selector.EndSelector.transform.position = hit.transform.position;

                        selector.lineRenderer.SetPosition(1, hit.transform.position);
                    }
                    else
                    {
                        selector.EndSelector.transform.position = hit.point;
                        selector.lineRenderer.SetPosition(1, hit.point);
                    }
                }
               
            }

            // Releasing over a different tower attacks it. Releasing over the same tower, empty
            // ground or nothing sends no units.
            if(touch.phase == TouchPhase.Ended)
            {
                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(touch.position);

                if (Physics.Raycast(ray, out hit))
                {
                    if (hit.collider.tag == "Tower" && lastSelected != null)
                    {
                       
                        Tower t = hit.collider.gameObject.GetComponent<Tower>();
                        if(t != lastSelected)
                        {
                            PerformAttack(lastSelected.transform, t.transform);
                        }
                    }
                }
                
            }
            
        }
        else
        {
            // With no touch, both markers are hidden, but the line renderer is left as it is.
            selector.EndSelector.SetActive(false);
            selector.StartSelector.SetActive(false);
        }


        timer += Time.deltaTime;
        if (timer > updateInterval)
        {
            timer = 0;
            UpdateTeamActions();
        }
    }

    void PerformAttack(Transform origin, Transform target)
    {

        Tower t = origin.GetComponent<Tower>();

        // Sends half the garrison, rounded down, and the tower keeps the rest, e.g. 7 sends 3 and
        // keeps 4.
        int team_army = t.counter/2;
        t.counter -= team_army;
        t.UpdateText();

        for (int i = 0; i < team_army; i++)
        {
            GameObject go = Instantiate(UnitPrefab);
            Unit u = go.GetComponent<Unit>();
            u.Warp(origin.position);
            u.Team = t.Team;
            u.Target = target;
        }
    }

    /// <summary>
    /// Runs one AI tick. Each active computer team (and the player's team too in spectator mode)
    /// attacks with probability aggressiveness. After that, win and loss are checked.
    /// </summary>
    void UpdateTeamActions()
    {
        bool foundFoe = false;

        foreach (Team item in teamlist)
        {
            // This check runs before the skips below, so inactive enemy teams still count as foes
            // while they own a tower.
            if(item != player && TowerCount(item) != 0)
            {
                foundFoe = true;
            }

            if (item == player && !spectator) { continue; }

            if(!item.active)
            {
                continue;
            }

            // With the default aggressiveness of 0.2, a team attacks on about one tick in five.
            if(Random.Range(0f, 1f) < item.aggressiveness)
            {
                List<Tower> towers = new List<Tower>();

                foreach (GameObject tow in mapGenerator.towers)
                {
                    if(tow.GetComponent<Tower>().Team == item)
                    {
                        // Towers with a counter of 1 or less are left out, since half of 1 rounds
                        // down to no units.
                        if(tow.GetComponent<Tower>().counter > 1)
                        {
                            towers.Add(tow.GetComponent<Tower>());
                        }
                    }
                }
                if(towers.Count > 0)
                {
                    Tower originTower = towers[Random.Range(0, towers.Count)];
                    // The target is any tower, including the team's own.
                    PerformAttack(originTower.transform, RandomTower().transform);
                }

                
            }
        }

        // The player wins when no other team owns a tower, and loses when the player owns none.
        if(!foundFoe)
        {
            Debug.Log("You Win!");
            gameManager.GameOver(true);
            gameActive = false;
        }

        if(TowerCount(player) == 0)
        {
            Debug.Log("You Loose!");
            gameManager.GameOver(false);
            gameActive = false;
        }
    }

    public int TowerCount(Team t)
    {
        int s = 0;

        foreach (GameObject tower in mapGenerator.towers)
        {
            if (tower.GetComponent<Tower>().Team == t)
            {
                s++;
            }
        }
        return s;
    }

    public void StartGame()
    {
        gameActive = true;
    }

    public void ChangeTowerFlag(Transform tower, Team t)
    {
        // The flags shrink to zero height over 0.5 s, are recoloured while hidden, then grow back
        // over 0.5 s.
        tower.GetComponent<Tower>().flags.DOScaleY(0, 0.5f).OnComplete(()=>
        {
            tower.GetComponent<Tower>().flags.transform.GetComponent<Renderer>().material.color = t.teamColor;

            tower.GetComponent<Tower>().flags.DOScaleY(1, 0.5f);
        });
    }

    
}
