/*
 * Walks the player through the tutorial as a state machine: each state in Update waits for one
 * condition, then nextState advances and shows the matching text. A state records the value the
 * next one compares against, such as the position after turning or the anxiety before waving. The
 * two continue panels pause time and wait for OnClick to set isClicked. After the last case the
 * state reaches the empty final text and no case matches, so Update does nothing more.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialManager : MonoBehaviour
{
    int state = 0;
    public ScoreManager scoreManager;
    public Text tutorialTextPanel;
    public GameObject firstTutorialPanel;
    public GameObject secondTutorialPanel;
    string[] stateTexts = {
        "Look around the club with your mouse",
        "Click on the arrow to move",
        "Left click the girl,\nhold while shaking your mouse to wave her over",
        "Awkward! Waving a wrong girl over makes you anxious\n(click to continue)",
        "Hurry! Right click to hide your face\nuntil she walks away!",
        "Look for the correct girl and wave her over",
        "Your night is a step closer to success\n(click to continue)",
        string.Empty
    };

    Vector3 initialPlayerPosition;
    Quaternion initialPlayerRotation;
    float initialPlayerAnxiety;
    float previousAnxiety;
    bool isClicked = false;
    public GameObject thirdWayPoint;
    // Start is called before the first frame update
    void Start()
    {
        tutorialTextPanel.text = stateTexts[state];
        initialPlayerRotation = Gameplay.Instance.thePlayer.transform.rotation;
    }

    // Update is called once per frame
    void Update()
    {
        switch(state)
        {
            case 0:
                // Advances once the player has turned more than 45 degrees from the rotation at
                // start.
                if (Quaternion.Angle(initialPlayerRotation, Gameplay.Instance.thePlayer.transform.rotation) > 45)
                {
                    initialPlayerPosition = Gameplay.Instance.thePlayer.transform.position;
                    nextState();
                }
                break; 
            case 1:
                if (initialPlayerPosition != Gameplay.Instance.thePlayer.transform.position)
                {
                    initialPlayerAnxiety = scoreManager.Anxiety;
                    nextState();
                }
                break;
            case 2:
                if (initialPlayerAnxiety < scoreManager.Anxiety)
                {
                    
                    firstTutorialPanel.SetActive(true);
                    // Update still runs with timeScale at 0, so the click can still be detected,
                    // while a Time.deltaTime of 0 stops ScoreManager's anxiety changes.
                    Time.timeScale = 0;
                    nextState();
                }
                break;
            case 3:
                if (isClicked)
                {
                    isClicked = false;
                    firstTutorialPanel.SetActive(false);
                    Time.timeScale = 1;
                    previousAnxiety = scoreManager.Anxiety;
                    nextState();
                }
                break;
            case 4:
                // Advances on the first frame anxiety falls. While it rises, the baseline follows
                // it, so anxiety must fall below its latest value rather than the value on entry.
                if (scoreManager.Anxiety < previousAnxiety)
                {
                    thirdWayPoint.SetActive(true);
                    nextState();
                }
                else
                {
                    previousAnxiety = scoreManager.Anxiety;
                }
                break;
            case 5:
                // ScoreManager takes a target off its list as soon as it is caught, so this fires
                // before the death animation ends.
                if (scoreManager.TargetsRemaining == 0)
                {
                    
                    secondTutorialPanel.SetActive(true);
                    Time.timeScale = 0;
                    nextState();
                }
                break;
            case 6:
                if(isClicked)
                {
                    isClicked = false;
                    secondTutorialPanel.SetActive(false);
                    Time.timeScale = 1;
                    nextState();
                }
                break;
        }
    }

    void nextState()
    {
        state++;
        tutorialTextPanel.text = stateTexts[state];
    }

    public void OnClick()
    {
        isClicked = true;
    }
}
