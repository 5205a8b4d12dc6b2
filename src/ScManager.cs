/*
 * Keeps the difficulty level in a singleton that survives scene loads: DontDestroyOnLoad keeps the
 * first instance, and copies in reloaded scenes destroy themselves. ResetGame and NextLevel set
 * the level and then reload the active scene, which reads it again through GetDifficultyLevel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScManager : MonoBehaviour
{
    public static ScManager Instance;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    private int currentDifficultyLevel = 1;

    public int GetDifficultyLevel()
    {
        return currentDifficultyLevel;
    }

    public void ResetGame()
    {
        currentDifficultyLevel = 1;
        ReloadScene();
    }

    public void NextLevel()
    {
        currentDifficultyLevel += 1;
        ReloadScene();
    }

    public void ReloadScene()
    {
        OpenScene(SceneManager.GetActiveScene().name);
    }

    public void OpenScene(string sceneName)
    {
        // Restores normal time so that a scene left while paused, such as when TutorialManager has
        // set timeScale to 0, starts running.
        Time.timeScale = 1;
        SceneManager.LoadScene(sceneName);
    }
    
    #region Escape snippet
    void Update()
    {
        if (Input.GetKeyDown("escape"))
        {
            if (SceneManager.GetActiveScene().name == "MainMenu")
            {
                Application.Quit();
            }
            else
            {
                currentDifficultyLevel = 1;
                OpenScene("MainMenu");
            }
        }
    }
    #endregion
}
