/*
 * Spawns berries, fruit and drops, and scores berries through two event-driven streak values.
 * Collect and despawn events update the counters that GetPointsPerBerry and GetCollectedBerryRatio
 * read. Edible instances add and remove themselves through Register and Deregister, and
 * GetEdiblesInArena hands out a copy of that list. Spawning either throws an item from an entity
 * toward a point mirrored through the origin, or drops one at a random ring point.
 * ResetBerryCounters restores the starting scores between rounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns berries and bonus items during play.
/// </summary>
public class ItemSpawnManager : MonoBehaviour
{
	#region Variables
	[SerializeField] private GroundItemSpawn berryPrefab = null;
	[SerializeField] private GroundItemSpawn pineappleRoundPrefab = null;
	[SerializeField] private GroundItemSpawn plumPrefab = null;
	[SerializeField] private GroundItemSpawn berryDropPrefab = null;
	[SerializeField] private GroundItemSpawn pineappleRoundDropPrefab = null;
	[SerializeField] private GroundItemSpawn plumDropPrefab = null;
	[SerializeField] private GroundItemSpawn pineappleDropPrefab = null;
	[SerializeField] private GroundItemSpawn surfboardDropPrefab = null;


	/// <summary>
	/// Counts only berries that were collected or despawned, so berries still on the ground are not
	/// included.
	/// </summary>
	int BerriesSpawned { get { return berriesCollected + berriesDespawned; } }
	int berriesCollected;
	int berriesDespawned;

	/// <summary>
	/// Rises by one per collected berry up to 5, and drops back to 1 on any counted despawn.
	/// </summary>
	private int pointsPerBerry = 1;
	/// <summary>
	/// Grows by 0.05 per counted despawn while below 1.25, and returns to 1 on the next collection.
	/// </summary>
	private float pointMtpPerMissedBerry = 1f;

	[HideInInspector]
	public bool isSurfboardSpawned = false; //Only one surfboard should ever be in play at a time.

	private List<Edible> currentEdiblesList = new List<Edible>();
	public static ItemSpawnManager instance;
	#endregion

	/// <summary>
	/// Only the first instance becomes the singleton and subscribes to events; later ones destroy
	/// their GameObject without subscribing.
	/// </summary>
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
			EventManager.AddListener(EventType.OnBerryDespawned, OnBerryDespawned);
			EventManager.AddListener(EventType.OnBerryCollected, OnBerryCollected);
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public void ResetBerryCounters()
	{
		currentEdiblesList.Clear();
		berriesCollected = 0;
		berriesDespawned = 0;
		pointsPerBerry = 1;
		pointMtpPerMissedBerry = 1;
	}

	public void SpawnBerries(Entity entity, int amount)
	{
		StartCoroutine(_SpawnBerries(entity, amount));
	}

	public void SpawnPineappleRound(Entity entity)
	{
		GroundItemSpawn foodSpawn = Instantiate(pineappleRoundPrefab, entity.transform.position, Quaternion.identity);
		// The throw target mirrors the entity through the origin at 0.7 scale and drops z, so (10,
		// 5) aims at (-7, -3.5).
		Vector2 targetPosition = entity.transform.position * -0.7f;
		foodSpawn.SetTargetPos(targetPosition, 2.0f);
	}

	public void SpawnPlum(Entity entity)
	{
		GroundItemSpawn foodSpawn = Instantiate(plumPrefab, entity.transform.position, Quaternion.identity);
		Vector2 targetPosition = entity.transform.position * -0.7f;
		foodSpawn.SetTargetPos(targetPosition, 5.0f);
	}

	/// <summary>
	/// Spawns berries on the arena where a player KO has occurred.
	/// </summary>
	/// <param name="player">The player required to spawn berries.</param>
	private void SpawnBerriesOnPlayerKO(Player player)
	{
		// In Versus, a player whose lives have reached 0 drops a pineapple round instead of a
		// berry.
		if (GameManager.instance.gameMode == GameMode.Versus && player.GetVersusCanvas().GetRemainingLives() == 0)
		{
			GroundItemSpawn foodSpawn = Instantiate(pineappleRoundPrefab, player.transform.position, Quaternion.identity);
			Vector2 targetPosition = player.transform.position * -0.7f;
			foodSpawn.SetTargetPos(targetPosition, 2.0f);
		}
		else
		{
			GroundItemSpawn foodSpawn = Instantiate(berryPrefab, player.transform.position, Quaternion.identity);
			Vector2 targetPosition = player.transform.position * -0.7f;
			foodSpawn.SetTargetPos(targetPosition, 2.0f);
		}
	}

	/// <summary>
	/// Enumerator that handles berry spawning behavior.
	/// </summary>
	/// <param name="entity">The entity whose position will influence berry spawning behavior.</param>
	/// <param name="amount">The amount of berries that should spawn.</param>
	/// <returns></returns>
	private IEnumerator _SpawnBerries(Entity entity, int amount)
	{
		// Spawns one berry every 0.1 s and reads the entity's position on each pass, so the throw
		// follows a moving entity; an amount of 0 or less spawns nothing.
		int i = 0;
		while (i < amount)
		{
			GroundItemSpawn foodSpawn = Instantiate(berryPrefab, entity.transform.position, Quaternion.identity);
			Vector2 targetPosition = entity.transform.position * -0.7f;
			foodSpawn.SetTargetPos(targetPosition, 2.0f);
			yield return new WaitForSeconds(0.1f);
			i++;
		}
	}

	#region Event Handlers
	private void OnBerryCollected()
	{
		berriesCollected++;
		pointMtpPerMissedBerry = 1;

		if (pointsPerBerry < 5)
		{
			pointsPerBerry++;
		}
	}

	private void OnBerryDespawned()
	{
		// This check runs before any counter changes, so the streak and multiplier stay as they
		// were.
		if (PlaySessionManager.instance.AreAllPlayersKOd())
		{
			//It would not be fair to penalize players if a berry expires offscreen while everyone is KO'd.
			return;
		}

		berriesDespawned++;
		pointsPerBerry = 1;
		if (pointMtpPerMissedBerry < 1.25f)
		{
			pointMtpPerMissedBerry += 0.05f;
		}
	}
	#endregion

	public int GetPointsPerBerry()
	{
		return pointsPerBerry;
	}

	public float GetCollectedBerryRatio()
	{
		// With 3 collected and 1 despawned the ratio is 1/4 × 3 = 0.75.
		float totalBerriesSpawned = BerriesSpawned;
		// With no berries collected or despawned yet the ratio is 0.
		return totalBerriesSpawned == 0 ? 0f : (1 / totalBerriesSpawned) * berriesCollected;
	}

	private void OnDestroy()
	{
		EventManager.RemoveListener(EventType.OnBerryDespawned, OnBerryDespawned);
		EventManager.RemoveListener(EventType.OnBerryCollected, OnBerryCollected);
	}

	public List<Edible> GetEdiblesInArena()
	{
		// The copy lets callers iterate safely while edibles register or deregister.
		return new List<Edible>(currentEdiblesList);
	}

	public void Register(Edible edible)
	{
		currentEdiblesList.Add(edible);
	}

	public void Deregister(Edible edible)
	{
		currentEdiblesList.Remove(edible);
	}

	public int GetCollectedBerryCount()
	{
		return berriesCollected;
	}

	public int GetTotalBerriesSpawned()
	{
		return BerriesSpawned;
	}

	public int GetTotalBerriesDespawned()
	{
		return berriesDespawned;
	}

	public void SpawnRandomPowerup()
	{
		GroundItemSpawn dropItem;
		// The roll picks pineapple 5%, berry 45%, pineapple round 20% and plum 20%; the remaining
		// 10%, including a roll of exactly 1, gives a surfboard.
		float roll = Random.Range(0.0f, 1f);
		if (roll < 0.05f)
		{
			dropItem = pineappleDropPrefab;
		}
		else if (roll < 0.5f)
		{
			dropItem = berryDropPrefab;
		}
		else if (roll < 0.7f)
		{
			dropItem = pineappleRoundDropPrefab;
		}
		else if (roll < 0.9f)
		{
			dropItem = plumDropPrefab;
		}
		else
		{
			dropItem = surfboardDropPrefab;
		}

		// Drops use 0.7 of arenaSize here, while random berries use 0.25.
		Vector2 randomPos = PlaySessionManager.instance.GetRandomPointInRing(Vector2.zero, PlaySessionManager.instance.arenaSize * 0.7f);
		Instantiate(dropItem, randomPos, Quaternion.identity);
	}

	public void SpawnPineappleDrop(float x, float y)
	{
		Instantiate(pineappleDropPrefab, new Vector2(x, y), Quaternion.identity);
	}

	public void SpawnBerriesRandom(int amount)
	{
		StartCoroutine(_SpawnBerriesRandom(amount));
	}

	private IEnumerator _SpawnBerriesRandom(int amount)
	{
		int i = 0;
		while (i < amount)
		{
			Vector2 spawnPosition = PlaySessionManager.instance.GetRandomPointInRing(Vector2.zero, PlaySessionManager.instance.arenaSize * 0.25f);
			Instantiate(berryDropPrefab, spawnPosition, Quaternion.identity);
			yield return new WaitForSeconds(0.1f);
			i++;
		}
	}

	public void SpawnSurfboard()
	{
		Instantiate(surfboardDropPrefab, Vector2.zero, Quaternion.identity);
	}
}
