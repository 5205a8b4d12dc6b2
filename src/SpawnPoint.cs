/*
 * Marks places the player can move to and animates that move. The static currentSpawnPoint is the
 * occupied point, which stays hidden; moving to another point shows it again. PlayerInteraction
 * calls Highlight every frame while the point is hovered, and the 0.1-second timer keeps the
 * emission brighter until hovering stops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpawnPoint : MonoBehaviour {
    public bool isFirst;
    float highlightTimer;
	Material material;
	Color initialColor;

    private static SpawnPoint currentSpawnPoint;
    
    public void MoveTo(bool isImmediate = false)
    {
        if (currentSpawnPoint != null)
            currentSpawnPoint.gameObject.SetActive(true);
        
        currentSpawnPoint = this;
        
        var player = Gameplay.Instance.thePlayer.transform;

        PlayerInteraction.Instance.SetBaseAngle(transform.eulerAngles.y);

        if (isImmediate)
        {
            player.transform.position = transform.position;
            player.transform.rotation = transform.rotation;
            gameObject.SetActive(false);
        }
        else
        {
            StartCoroutine(MoveRoutine(player));
        }
    }

    public void Highlight()
    {
        highlightTimer = 0.1f;
    }

    void Start()
    {
    	// Reading material gives this renderer its own material copy, so emission changes affect
    	// only this point.
    	material = GetComponent<MeshRenderer>().material;
		initialColor = material.GetColor("_EmissionColor");
    }

    void Update()
    {
    	if (highlightTimer > 0)
    	{
    		highlightTimer -= Time.deltaTime;
    		material.SetColor("_EmissionColor", initialColor * 1.2f);
    	}
    	else
    	{
    		material.SetColor("_EmissionColor", initialColor * 0.4f);
    	}
    }

    IEnumerator MoveRoutine(Transform player)
    {
        var moveDelta = 0f;
        var startRot = player.transform.rotation;
        var startPos = player.transform.position;
        PlayerInteraction.Instance.isTransitioning = true;

        // moveDelta adds elapsed seconds, so the move takes about one second. Lerp clamps t at 1,
        // so an overshoot on the last frame lands exactly on this point. Meanwhile isTransitioning
        // blocks PlayerInteraction's button handling.
        while (moveDelta < 1f)
        {
            moveDelta += Time.deltaTime;

            player.transform.position = Vector3.Lerp(startPos, transform.position, moveDelta);
            player.transform.rotation = Quaternion.Lerp(startRot, transform.rotation, moveDelta);

            yield return new WaitForEndOfFrame();
        }

        PlayerInteraction.Instance.isTransitioning = false;

        gameObject.SetActive(false);
    }
}
