using UnityEngine;

/// <summary>
/// Pineapple ammo lying in the arena; the first player to touch it loads a pineapple shot.
/// </summary>
public class PineappleRound : GroundItem
{
	protected override void Awake()
	{
		base.Awake();
		animator = GetComponent<Animator>();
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
			player.LoadPineappleShot();
			animator.Play("ground-item-pickup");
			scanForEntities = false;
		}
	}
}
