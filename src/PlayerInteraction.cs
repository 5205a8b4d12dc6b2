/*
 * Turns mouse input into the player's turning and NPC interactions each frame while Gameplay
 * reports play in progress. Panning runs before Clicking, so it sees camFreeze as Clicking left it
 * on the previous frame. Clicking picks what the cursor points at. A left press stores those NPCs
 * in attractedGirls, holding the button passes them handDelta, and release clears them. The right
 * button clears them and repels nearby NPCs. SpawnPoint sets isTransitioning during a move, which
 * stops the button handling.
 */
using System.Collections.Generic;
using UnityEngine;


public class PlayerInteraction : MonoBehaviour {
	public static PlayerInteraction Instance;

	[SerializeField] private LayerMask npcLayerMask;
	[SerializeField] private LayerMask castMask;
	[SerializeField] private float castRadius;

	[SerializeField] private bool camFreeze;
	private float maxAngle = 359f, minAngle = 1f;

	[SerializeField]
	private GameObject hand;
	[SerializeField]
	private GameObject handWaving;
	[SerializeField]
	private GameObject handBlocking;

	[SerializeField]
	private GameObject attractPoint;

	private SpawnPoint highlightedSpawnPoint;

	public bool isTransitioning = false;

	public float personalSpaceRadius = 8f;
	public float repelSpaceRadius = 6f;
	public float screenEdge = 0.1f;
	private float handDelta;

	public float handWavingSpeed = 5f;

	#region Setup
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
    	cam = Camera.main;
    	// Clicking reads attractedGirls every frame, so the list must exist before the first
    	// Update.
    	attractedGirls = new List<NPC>();
    }
	#endregion


	#region Update
	void Update()
	{
		if (!Gameplay.Instance.isPlaying || Gameplay.Instance.isGameOver())
			return;
		
		Panning();
		Clicking();
	}

	/// <summary>
	/// Uses whichever mouse axis moved more this frame, scaled by handWavingSpeed, and turns the
	/// hand about its forward axis within 0 to 25 degrees. Example: Mouse X 0.2 and Mouse Y -0.5
	/// give delta -0.5 and handDelta -2.5, so the angle grows by 2.5.
	/// </summary>
	void UpdateHandWave()
	{
		var delta = Input.GetAxis("Mouse X");
		var ay = Input.GetAxis("Mouse Y");
		if (Mathf.Abs(ay) > Mathf.Abs(delta))
			delta = ay;

		handDelta = handWavingSpeed * delta;
		float angle;
		Vector3 axis;
		hand.transform.localRotation.ToAngleAxis(out angle, out axis);
		angle -= handDelta;

		if (angle < 0)
			angle = 0;

		if (angle > 25)
			angle = 25;

		hand.transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);

		// Negative motion still moves the hand, but only a positive handDelta is kept. Clicking
		// passes it to Attract on the following frame, because this runs after the attract loop.
		if (handDelta < 0f)
			handDelta = 0f;
	}
	#endregion


	#region Characters Interactions
	// Girls Controller
	List<NPC> GetNPCsInReach()
	{
		//Get Clicked by Mouse Girl
		var mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		List<NPC> npcList = new List<NPC>();

		if (Physics.Raycast(mouseRay, out hit, 100, castMask))
		{
			var spawnPoint = hit.transform.gameObject.GetComponent<SpawnPoint>();
			
			// A spawn point hit is recorded and the empty list is returned, so a spawn point and
			// NPCs are never picked in the same frame.
			if (spawnPoint != null)
			{
				highlightedSpawnPoint = spawnPoint;
				return npcList;
			}

			// Sweeps a sphere of castRadius from the hit object's position along the player's
			// forward for 100 units, so NPCs around the pointed-at one are grabbed together.
			var hits = Physics.SphereCastAll(hit.transform.position, castRadius, transform.forward, 100f, castMask);
			foreach(var raycastHit in hits)
			{
				var npc = raycastHit.transform.gameObject.GetComponent<NPC>();
				if (npc != null)
				{
					npcList.Add(npc);
				}
			}
		}
		return npcList;
	}

	public void SetBaseAngle(float newAngle)
	{
	}

	void Panning()
	{
		// Holding the left button sets camFreeze and stops edge turning. While the cursor is at an
		// edge, the view turns one degree about Y each frame.
		if (!camFreeze)
		{
			// screenEdge is a fraction of Screen.width, so the default 0.1 turns the view while
			// the cursor is within a tenth of either edge.
			if (Input.mousePosition.x < Screen.width * screenEdge)
			{
				this.transform.Rotate(new Vector3(0, -1, 0));
			}
			else if (Input.mousePosition.x > Screen.width - Screen.width * screenEdge)
			{
				this.transform.Rotate(new Vector3(0, 1, 0));
			}
		}
	}

	/// <summary>
	/// The radius is personalSpaceRadius plus the extension; with the defaults,
	/// RepelSurroundingNPCs searches 8 + 6 = 14 units.
	/// </summary>
	public List<NPC> GetNPCsInPersonalSpace(float rangeExtension = 0)
	{
		List<NPC> npcList = new List<NPC>();
		var colliders = Physics.OverlapSphere(this.transform.position, personalSpaceRadius + rangeExtension, npcLayerMask);
		for (int i = 0; i < colliders.Length; i++)
		{
			var npc = colliders[i].gameObject.GetComponent<NPC>();
			if (npc == null)
				continue;
			
			npcList.Add(npc);
		}

		return npcList;
	}

	private void FlushAttractedNPCs()
	{
		if (attractedGirls.Count > 0)
		{
			foreach (var npc in attractedGirls)
			{
				if (npc == null)
					continue;
					
				npc.isAttracted = false;
				npc.StopAttract();
			}

			attractedGirls = new List<NPC>();
		}
	}

	private void RepelSurroundingNPCs()
	{
		var npcs = GetNPCsInPersonalSpace(repelSpaceRadius);
		foreach (var npc in npcs)
		{
			npc.isAttracted = false;
			npc.Repel();
		}
	}
	#endregion


	#region Mouse Clicks
	private List<NPC> attractedGirls;
	private Camera cam;
	void Clicking()
	{
		handBlocking.SetActive(false);
		handWaving.SetActive(false);
		camFreeze = false;
		// Cleared every frame, so a spawn point stays highlighted only while GetNPCsInReach keeps
		// hitting it.
		highlightedSpawnPoint = null;

		var girlsInReach = GetNPCsInReach();

		if (isTransitioning)
			return;

		//Blocking
		if (Input.GetMouseButton(1))
		{
			handBlocking.SetActive(true);

			FlushAttractedNPCs();

			RepelSurroundingNPCs();

			// Resets the hand rotation, and the early return skips the left-button press and
			// release handling for this frame.
			hand.transform.localEulerAngles = Vector3.zero;
			camFreeze = false;
			return;
		}
		//Waving
		else if (Input.GetMouseButton(0))
		{
			handWaving.SetActive(true);

			if (attractedGirls.Count > 0)
			{
				foreach (var npc in attractedGirls)
				{
					if (npc == null)
						continue;

					npc.Attract(attractPoint.transform.position, handDelta);
				}
			}
			camFreeze = true;
		}
		//Hover
		else
		{
			foreach (var girl in girlsInReach)
			{
				girl.Highlight();
			}

	   		if (highlightedSpawnPoint != null)
				highlightedSpawnPoint.Highlight();
		}

		//Mouse left click Down
		if (Input.GetMouseButtonDown(0))
		{
			// The group under the cursor at press time stays attracted for the whole hold,
			// whatever the cursor passes over later.
			attractedGirls = girlsInReach;

			foreach (var npc in attractedGirls)
			{
				if (npc == null)
					continue;
				
				npc.isAttracted = true;
			}

			// GetNPCsInReach returns no NPCs when it hits a spawn point, so a left press on a
			// spawn point starts the animated move there.
			if (attractedGirls.Count < 1 && highlightedSpawnPoint != null)
				highlightedSpawnPoint.MoveTo(false);
		}
		if (Input.GetMouseButtonUp(0))
		{
			FlushAttractedNPCs();
		}

		//Hand
		if (attractedGirls.Count > 0)
		{
			handWaving.SetActive(true);
		}

		if (camFreeze)
			UpdateHandWave();  
		else
			handDelta = 0f;  
	}
	#endregion
}
