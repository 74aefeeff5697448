/*
 * Persistent game state: pause, game-over screen and player progression, stored in PlayerPrefs
 * under "Level" and "WonMatches". UI references are replaced by each game scene at setup. Level L
 * needs L+1 wins to advance, and the game-over screen shows this as a slider and a message.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
public class GameManager : MonoBehaviour
{
    public GameObject PauseMenu;
    public GameObject GameOverScreen;

    public AudioManager audioManager;

    public int playerLevel;
    public int playerWonMatches;

    private void Awake()
    {
        // Same survival rule as the audio manager: only the first instance found persists, and any
        // later copy destroys itself.
        if (FindObjectOfType<GameManager>() == this)
        {
            DontDestroyOnLoad(transform.gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    private void Start()
    {
        audioManager = FindObjectOfType<AudioManager>();
        // PlayerPrefs.GetInt returns 0 for missing keys, so a new player starts at level 0 with 0
        // wins.
        playerLevel = PlayerPrefs.GetInt("Level");
        playerWonMatches = PlayerPrefs.GetInt("WonMatches");
        Debug.Log("Player is Level " + playerLevel + " and won " +playerWonMatches +" matches.");
    }

    public void PlayerWonMatch()
    {
        playerWonMatches++;
        // Level-up happens once wins exceed the level. For example, at level 2 with 2 wins, a
        // third win gives 3 > 2, so the level becomes 3 and wins reset to 0.
        if (playerWonMatches > playerLevel)
        {
            playerLevel++;
            playerWonMatches = 0;
        }
        PlayerPrefs.SetInt("WonMatches", playerWonMatches);
        PlayerPrefs.SetInt("Level", playerLevel);

    }

    int VictoriesPerLevel(int lvl)
    {
        int s = 0;
        for (int i = 0; i < lvl; i ++)
        {
            s += i;
        }
        return s;
    }

    public void TogglePauseGame()
    {
        
        // Pausing halves the music volume and resuming doubles it, which brings back the volume
        // from before the pause.
        if (Time.timeScale == 0)
        {
            Time.timeScale = 1;
            PauseMenu.SetActive(false);
            audioManager.audioSource.volume = audioManager.audioSource.volume * 2;
        }
        else
        {
            Time.timeScale = 0;
            PauseMenu.SetActive(true);
            audioManager.audioSource.volume = audioManager.audioSource.volume / 2;
        }
    }

    public void GameOver(bool won)
    {
        // Time stays stopped until ContinueGame or a scene that resets timeScale.
        Time.timeScale = 0;
        GameOverScreen.SetActive(true);
        if (won)
        {
            GameOverScreen.transform.Find("Victory_Container").gameObject.SetActive(true);
            GameOverScreen.transform.Find("Defeat_Container").gameObject.SetActive(false);
            PlayerWonMatch();
        }
        else
        {
            GameOverScreen.transform.Find("Defeat_Container").gameObject.SetActive(true);
            GameOverScreen.transform.Find("Victory_Container").gameObject.SetActive(false);
        }
        Slider s = GameOverScreen.transform.Find("Slider").GetComponent<Slider>();
        s.minValue = 0;
        s.maxValue = playerLevel + 1;
        s.value = playerWonMatches;
        // The remaining count picks singular or plural wording. For example, at level 3 with 2
        // wins it reads "2 MORE VICTORIES TO REACH LEVEL 4".
        if (playerLevel + 1 - playerWonMatches == 1)
        {
            GameOverScreen.transform.Find("LevelText").GetComponent<Text>().text = (playerLevel + 1 - playerWonMatches) + " MORE VICTORY TO REACH LEVEL " + (playerLevel + 1).ToString();
        }
        else
        {
            GameOverScreen.transform.Find("LevelText").GetComponent<Text>().text = (playerLevel + 1 - playerWonMatches) + " MORE VICTORIES TO REACH LEVEL " + (playerLevel + 1).ToString();
        }
    }

    public void ContinueGame()
    {
        Time.timeScale = 1;
        GameOverScreen.SetActive(false);
    }


    public void BackToMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
        audioManager.playMenu();
    }

}
