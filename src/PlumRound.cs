/*
 * While scanning, the first touching Player triggers OnPlumPickedUp and the pickup animation, then
 * scanning stops so it fires once.
 */
using UnityEngine;

public class PlumRound : GroundItem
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
			player.OnPlumPickedUp();
			animator.Play("ground-item-pickup");
			scanForEntities = false;
		}
	}
}
