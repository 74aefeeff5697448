/*
 * Forwards the in-game menu buttons to the GameManager and GameSetup found at Start. PlayAgain
 * builds a new map before resuming time.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameMenuController : MonoBehaviour
{
    private GameManager gameManager;
    private GameSetup gameSetup;

    private void Start()
    {
        gameManager = FindObjectOfType<GameManager>();
        gameSetup = FindObjectOfType<GameSetup>(); 
    }

    public void TogglePauseMenu()
    {
        gameManager.TogglePauseGame();
    }
    public void BackToMainMenu()
    {
        gameManager.BackToMainMenu();
    }
    public void PlayAgain()
    {
        gameSetup.NewMap();
        gameManager.ContinueGame();
    }
}
