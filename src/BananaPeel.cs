using UnityEngine;

/// <summary>
/// Peel lying in the arena: the first entity to step on it slips and uses it up. It is brown while
/// it decomposes, and a slip on a brown peel is worth BrownTown.
/// </summary>
public class BananaPeel : GroundItem
{
	private bool isBrown;

	protected override void Awake()
	{
		base.Awake();
		animator = GetComponent<Animator>();
	}

	protected override void OnDecompose()
	{
		isBrown = true;
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (!scanForEntities)
		{
			return;
		}

		Entity entity = other.gameObject.GetComponent<Entity>();
		// An entity that refuses the slip (a gorilla) leaves the peel lying.
		if (entity && entity.Slip(this, isBrown))
		{
			GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.MonkeySlip);
			scanForEntities = false;
			Destroy(gameObject);
		}
	}
}
