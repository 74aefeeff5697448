/*
 * A tower garrison that grows by one every Team.speed seconds, up to towerMax, while the match is
 * active. Units arriving with this tower as their target are consumed: enemies lower the counter,
 * and allies raise it. When the counter is at zero or below, the arriving unit's team takes the
 * tower. Setting Team animates the flag recolour through MainScript and plays a sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
public class Tower : MonoBehaviour
{
    public ParticleSystem smoke;

    public Text numberText;
    public Image counterIndicator;

    public Transform flags;

    public MainScript mainscript;

    public AudioSource audioFight;
    public AudioSource audioFlagChanged;

    public Team Team
    {
        get 
        { 
            return team; 
        }
        set 
        { 
            team = value;
            // Every assignment, even at map setup, triggers the flag animation.
            UpdateFlags(transform, value);
        }
    }
    private Team team = null;

    public int counter = 0;
    public int towerMax = 100;
    private float timer = 0;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    void Update()
    {
       
        if(!mainscript.gameActive) { return; }
        if(Team == null) { return; }
        timer += Time.deltaTime;

        // With the default speed of 1, the garrison gains about one soldier per second.
        if(timer > Team.speed)
        {
            timer = 0;
            if(counter < towerMax)
            {
                counter++;
            }
            UpdateText();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Unit")
        {
            
            
            Unit u = other.GetComponent<Unit>();
            // Units passing through on their way to another tower are ignored.
            if(u.Target == transform)
            {
                // Restarting the coroutine keeps the smoke and fight sound going until one second
                // after the last hit.
                StopAllCoroutines();
                Destroy(other.gameObject);
                var emission = smoke.emission;
                emission.enabled = true;
                StartCoroutine(EndSmoke());

                // Capture is checked before damage, so the capturing unit then counts as an ally.
                // For example, at counter 0 an enemy unit takes the tower and leaves it at 1,
                // while at counter 1 an enemy only drops it to 0.
                if(counter <= 0)
                {
                    Team = u.Team;
                    UpdateFlags(transform, u.Team);
                    counter = 0;
                }
                if (u.Team != Team)
                {
                    counter--;
                    
                    if(!audioFight.isPlaying)
                    {

                        audioFight.DOFade(1, 0.1f);

                        audioFight.Play();
                        // Playback starts at a random point in the first half of the clip.
                        audioFight.time = Random.Range(0f, audioFight.clip.length / 2);
                    }
                }
                else
                {
                    if (counter < towerMax)
                    {
                        counter++; 
                    }
                }

                UpdateText();
            }
        }
    }

    void UpdateFlags(Transform tower, Team t)
    {
        if (mainscript != null)
        {
            mainscript.ChangeTowerFlag(tower, t);
            audioFlagChanged.Play();
        }
        else
        {
            Debug.Log("No mainscript!");
        }
    }

    public void UpdateText()
    {
        numberText.text = counter.ToString();
        // For example, 25 of 100 fills a quarter of the indicator.
        counterIndicator.fillAmount = (float)counter / (float)towerMax;
    }

    IEnumerator EndSmoke()
    {
        
        yield return new WaitForSeconds(1);
        var em = smoke.emission;
        em.enabled = false;
        audioFight.DOFade(0, 0.5f).OnComplete(() =>
        {
            audioFight.Stop();
        });
        yield return null;
    }

    
}
