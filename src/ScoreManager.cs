/*
 * Tracks the player's anxiety and the level's target NPCs, and ends the level as lost or won.
 * GenerateTargets draws one random configuration per target, and the matching scene NPCs are then
 * found once and cached. Each frame before game over, every NPC in personal space is checked. A
 * target caught while the left button is held is removed, which lowers anxiety and fills the
 * points meter. Any other NPC raises anxiety until it passes 99.99 and the game is lost.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class ScoreManager : MonoBehaviour {
	[SerializeField]
	private GameObject DeadScreen;
	[SerializeField]
	private GameObject WinScreen;

	public Slider anxietyMeter;
	public Slider pointsMeter;

	[SerializeField]
	private Text nextLvlText;
	private float anxiety;
	public float anxietyRecoveryDelta = 1f;
	private List<CharacterConfiguration> currentTargetConfigs = new List<CharacterConfiguration>();
	public float attractedAnxietyDecreaseMultiplier = 4f;

	[SerializeField]
	private List<NPC> targetCache;

	#region Game Setup
	void Start() {
		DeadScreen.SetActive(false);
		WinScreen.SetActive(false);
	}

	/// <summary>
	/// The tutorial uses one target; otherwise the count is the difficulty level capped at three,
	/// so level 2 gives 2 and level 5 gives 3.
	/// </summary>
	public int totalTargets
	{
		get {
			if (Gameplay.Instance.isTutorial)
				return 1;

			if (ScManager.Instance.GetDifficultyLevel() <= 3)
				return ScManager.Instance.GetDifficultyLevel();
			else 
				return 3;
		}
	}
	public float Anxiety {
		get { return anxiety; }
	}

	/// <summary>
	/// Built once from every NPC in the scene matching a target configuration; an NPC matching two
	/// configurations is added once.
	/// </summary>
	List<NPC> GetCurrentTargets()
	{
		if (targetCache != null)
			return targetCache;

		targetCache = new List<NPC>();
		foreach (var npc in FindObjectsOfType<NPC>())
		{
			foreach (var config in currentTargetConfigs)
			{
				if (config.Compare(npc.configuration))
				{
					targetCache.Add(npc);
					break;
				}
			}
		}

		return targetCache;
	}

	public int TargetsRemaining
	{
		get { return GetCurrentTargets().Count; }
	}

	public void ApplyDebugColors()
	{
		foreach(var npc in GetCurrentTargets())
		{
			var renderers = npc.GetComponentsInChildren<SpriteRenderer>();
			foreach(var renderer in renderers)
			{
				renderer.color = Color.green;
			}
		}
	}
	#endregion

	public List<CharacterConfiguration> GenerateTargets()
	{
		currentTargetConfigs.Clear();
		CharacterConfiguration.ResetGenerator();
		// Dropping the cache makes the next GetCurrentTargets call rebuild it against the new
		// configurations.
		targetCache = null;
		for (int i = 0; i < totalTargets; i++)
		{
			currentTargetConfigs.Add(CharacterConfiguration.GetRandom());
		}

		return currentTargetConfigs;
	}

	public float GetAnxiety(){
		return anxiety; 
	}

	void IncreaseAnxiety(float amount = 1f)
	{		
		// Amounts are per second: an NPC with anxietyMultiplier 2 in range for half a second adds
		// 1.
		anxiety += amount * Time.deltaTime;
	}

	void DecreaseAnxiety(float multiplier = 1f) 
	{ 	
		if (anxiety <= 0)
			return;

		anxiety -= anxietyRecoveryDelta * multiplier * Time.deltaTime;
	}
	void UpdateAnxietyMeter()
	{
		var npcs = PlayerInteraction.Instance.GetNPCsInPersonalSpace();

		foreach (var npc in npcs)
		{
			if (GetCurrentTargets().Contains(npc))
			{
				if (Input.GetMouseButton(0))
				{
					StartCoroutine(DeathAnimation(npc));
					// The NPC leaves the cache at once while its animation waits 1.3 seconds, so
					// while still in range it is not counted again on later frames.
					GetCurrentTargets().Remove(npc);
					DecreaseAnxiety(attractedAnxietyDecreaseMultiplier);
					pointsMeter.maxValue = totalTargets;
					// Example: with three targets and one left, the meter shows 2 of 3.
					pointsMeter.value = totalTargets - GetCurrentTargets().Count;

					if (GetCurrentTargets().Count == 0)
						StartCoroutine(WinAnimation());
				}
			}
			else
			{
				npc.GetComponent<GirlVoice>().SayEeew();
				IncreaseAnxiety(npc.anxietyMultiplier);
			}
		}

		// Anxiety recovers at the base rate only when nobody is in personal space; catching a
		// target also lowers it, scaled by attractedAnxietyDecreaseMultiplier.
		if (npcs.Count < 1)
			DecreaseAnxiety();

		if (anxiety > 99.99f)
			GameLost();
			
		anxietyMeter.value = anxiety;
	}

	IEnumerator DeathAnimation(NPC npc)
	{
		npc.GetComponent<GirlVoice>().SayHi();
		var particles = Instantiate(CharacterGenerator.Instance.disappearParticles);

		yield return new WaitForSeconds(1.3f);
		particles.SetActive(true);
		particles.transform.position = npc.transform.position;
		npc.gameObject.SetActive(false);
		yield return new WaitForSeconds(1);
		Destroy(particles);
		
		Destroy(npc.gameObject);
	}

	IEnumerator WinAnimation()
	{
		// The game ends at once, and the win screen follows two seconds later.
		Gameplay.Instance.EndGame();

		yield return new WaitForSeconds(2);

		GameWon();
	}

	void Update()
	{
		if (Gameplay.Instance.isGameOver())
			return;
			
		UpdateAnxietyMeter();

		UpdateDebugKeys();
	}

	void UpdateDebugKeys()
	{
		if (Input.GetKeyDown("x"))
		{
			ApplyDebugColors();
		}
	}

	#region End Game
	void GameLost()
	{
		GetComponent<AudioSource>().clip = AudioManager.Instance.GetSound(-1);
		GetComponent<AudioSource>().Play();
		Gameplay.Instance.EndGame();
		DeadScreen.SetActive(true);
		Gameplay.Instance.isPlaying = false;
	}

	void GameWon()
	{
		GetComponent<AudioSource>().clip = AudioManager.Instance.GetSound(2);
		GetComponent<AudioSource>().Play();

		if (Gameplay.Instance.isTutorial)
		{
			nextLvlText.text = "Start Playing";
		}
		else
		{
			// Shows the number of the level NextLevel would load, one above the current level.
			nextLvlText.text = "LEVEL " + (ScManager.Instance.GetDifficultyLevel() + 1);
		}
			
		WinScreen.SetActive(true);
		Gameplay.Instance.isPlaying = false;
	}
	#endregion
}
