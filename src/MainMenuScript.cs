/*
 * Menu button action that opens the tutorial scene through ScManager.
 */
using UnityEngine;

public class MainMenuScript : MonoBehaviour
{
    public void OpenTutorial() => ScManager.Instance.OpenScene("tutorial");
}
