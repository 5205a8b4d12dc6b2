/*
 * Keeps one shared instance that loads four groups of clips from Resources and returns a random
 * clip from the group chosen by a number.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AudioManager : MonoBehaviour
{
    public static AudioManager Instance;

    private AudioClip[] positive;
    private AudioClip[] negative;
    private AudioClip[] death;
    private AudioClip[] win;

    /// <summary>
    /// The first instance to wake becomes Instance; any later copy destroys its own GameObject.
    /// </summary>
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

    void Start()
    {
        positive = Resources.LoadAll<AudioClip>("Sound/positive");
        negative = Resources.LoadAll<AudioClip>("Sound/negative");
        death = Resources.LoadAll<AudioClip>("Sound/death");
        win = Resources.LoadAll<AudioClip>("Sound/win");
    }

    /// <summary>
    /// Type 0 maps to positive, 1 to negative, 2 to win and any other value to death. The int
    /// Random.Range excludes its upper bound, so indexes stay in range, but a group loaded from an
    /// empty folder makes the lookup throw.
    /// </summary>
    public AudioClip GetSound(int soundType)
    {
        AudioClip sound;

        switch (soundType) {
            case 0:
                sound = positive[Random.Range(0, positive.Length)];
                Debug.Log(sound.name);
                break;
            case 1:
                sound = negative[Random.Range(0, negative.Length)];
                break;
            case 2:
                sound = win[Random.Range(0, win.Length)];
                break;
            default:
                sound = death[Random.Range(0, death.Length)];
                break;
        }

        return sound;
    }
}
