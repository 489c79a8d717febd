using UnityEngine;

/// <summary>
/// A surfboard lying in the arena; the first player to touch it gets the surfboard. While it lies
/// there, ItemSpawnManager.isSurfboardSpawned is set.
/// </summary>
public class SurfboardPickup : GroundItem
{
	protected override void Awake()
	{
		base.Awake();
		animator = GetComponent<Animator>();
		ItemSpawnManager.instance.isSurfboardSpawned = true;
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		if (!scanForEntities)
		{
			return;
		}

		Player player = other.gameObject.GetComponent<Player>();
		if (player)
		{
			player.ActivateSurfboard();
			animator.Play("ground-item-pickup");
			scanForEntities = false;
		}
	}

	private void OnDestroy()
	{
		ItemSpawnManager.instance.isSurfboardSpawned = false;
	}
}
