/*
 * Drives the main menu animator triggers, and resets time scale so returning from a paused or
 * finished game starts unfrozen.
 */
using UnityEngine;


public class MainMenuController : MonoBehaviour
{
    private Animator animator;

    private void Start()
    {
        Time.timeScale = 1;   
        animator = GetComponent<Animator>();
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    public void ShowMenu()
    {
        animator.SetTrigger("ShowMenu");
    }

    public void StartGame()
    {
        animator.SetTrigger("StartGame");
    }

    
}
