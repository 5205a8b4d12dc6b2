/*
 * Runs the level lifecycle as a shared instance. On Start it places the player, builds the targets
 * and NPCs, fills the intro panels with the targets' looks and freezes time. UI calls then move
 * through explanation, intro and play, and BeginGame restores time. EndGame only flips flags that
 * other code polls, and scene changes go through ScManager.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Gameplay : MonoBehaviour
{
    public static Gameplay Instance;
    public GameObject thePlayer, centerPoint;
    /// <summary>
    /// isTutorial is read by CharacterGenerator and NPC to switch to fixed placement.
    /// </summary>
    public bool isPlaying, isTutorial;

    [SerializeField] private GameObject explanationScreen, introScreen;
    [SerializeField] private List<GameObject> introScreenTargets;

    private SpawnPoint[] playerSpawnPoints;

    private bool gameOver;
    
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        gameOver = false;
        isPlaying = false;
        // At least four spawn points are expected; with fewer, only a log line is written, and
        // MoveTo with a higher index throws.
        playerSpawnPoints = FindObjectsOfType<SpawnPoint>();

        if (playerSpawnPoints.Length < 4)
        {
            Debug.Log("Not enough spawn points");
        }

        if (Instance.isTutorial)
        {
            var obj = playerSpawnPoints.ToList().Find((x) => x.isFirst);
            obj.MoveTo(true);

        } else
        {
            playerSpawnPoints[0].MoveTo(true);
        }

        explanationScreen.SetActive(false);
        introScreen.SetActive(false);
        // ScoreManager and CharacterGenerator must sit on this same GameObject. The targets are
        // made first because PopulateScene places them before the random extras.
        List<CharacterConfiguration> targets = gameObject.GetComponent<ScoreManager>().GenerateTargets();
        gameObject.GetComponent<CharacterGenerator>().PopulateScene(targets);

        //setup intro screen
        for (int i = 0; i < targets.Count; i++) {
            // introScreenTargets needs at least one entry per target, each with Body, Dress,
            // Mouth, Nose, Hair and Eyes children carrying an Image. Tints follow MakeSpritePart:
            // skin, hair and clothes are colored, and the rest keep their sprite colors.
            CharacterConfiguration cc = targets[i];
            GameObject introScreenTarget = introScreenTargets[i];
            introScreenTarget.SetActive(true);
            GameObject body = introScreenTarget.transform.Find("Body").gameObject;
            GameObject dress = introScreenTarget.transform.Find("Dress").gameObject;
            GameObject mouth = introScreenTarget.transform.Find("Mouth").gameObject;
            GameObject nose = introScreenTarget.transform.Find("Nose").gameObject;
            GameObject hair = introScreenTarget.transform.Find("Hair").gameObject;
            GameObject eyes = introScreenTarget.transform.Find("Eyes").gameObject;
            body.GetComponent<Image>().sprite = cc.skin;
            dress.GetComponent<Image>().sprite = cc.clothes;
            mouth.GetComponent<Image>().sprite = cc.mouth;
            nose.GetComponent<Image>().sprite = cc.nose;
            hair.GetComponent<Image>().sprite = cc.hair;
            eyes.GetComponent<Image>().sprite = cc.eyes;
            body.GetComponent<Image>().color = cc.skinColor;
            hair.GetComponent<Image>().color = cc.hairColor;
            dress.GetComponent<Image>().color = cc.clothesColor;

        }
        // Freezing time stops NPC timers driven by deltaTime until BeginGame sets the scale back
        // to 1.
        Time.timeScale = 0f;

        StartExplanation();
    }

    public void ResetGame() {
        ScManager.Instance.ResetGame();
    }

    private void StartExplanation() {
        // Only level 1 shows the explanation first; StartIntro then moves on from it to the intro.
        if(ScManager.Instance.GetDifficultyLevel() == 1) {
            explanationScreen.SetActive(true);
        } else {
            introScreen.SetActive(true);
        }
    }

    public void NextLevel() {
        ScManager.Instance.NextLevel();
    }

    public void FinishedTutorial() {
        ScManager.Instance.OpenScene("Bar");
    }

    public void StartIntro() {       
        isPlaying = false;    
        explanationScreen.SetActive(false);
        introScreen.SetActive(true);
    }

    public void BeginGame() {
        gameOver = false;
        isPlaying = true;

        introScreen.SetActive(false);
        Time.timeScale = 1f;
    }

    public void EndGame()
    {
        isPlaying = false;
        gameOver = true;
    }

    public bool isGameOver() {
        return gameOver;
    }

    public void MoveTo(int pos) {
        playerSpawnPoints[pos].MoveTo(false);
    }
}
