using UnityEngine;

/// <summary>
/// Always face character sprite to the player
/// </summary>
public class RotateSprite : MonoBehaviour {
    Transform thePlayer;

    void Start()
    {
        thePlayer = Gameplay.Instance.thePlayer.transform;
    }

	void Update () {
		// y is zeroed so the sprite turns only around the vertical axis and never tilts.
		var lookVec = (thePlayer.position - transform.position);
		lookVec.y = 0;
		transform.rotation = Quaternion.LookRotation(lookVec);
	}
}
