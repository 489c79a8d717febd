using UnityEngine;

/// <summary>
/// Explosive fruit. It blows up when an entity touches it or when its countdown (despawnTime) runs
/// out, pushing every entity within blastRadius away. A player who made it appear is credited with
/// the blast.
/// </summary>
public class Pineapple : GroundItem
{
	[Header("Pineapple")]
	public float blastRadius = 2.5f;
	public float blastForce = 80f;

	private Player manipulator;
	private bool hasExploded;

	protected override void Awake()
	{
		base.Awake();
		animator = GetComponent<Animator>();
	}

	public void SetManipulator(Player p)
	{
		manipulator = p;
	}

	/// <summary>
	/// Blows the pineapple up once. With pushEntities false it only bursts, harming nobody (the King
	/// Gorilla clears its old fruit this way).
	/// </summary>
	public void Explode(bool pushEntities)
	{
		if (hasExploded)
		{
			return;
		}
		hasExploded = true;
		GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.PineappleExplosion);

		if (pushEntities)
		{
			// The bundle is made at the blast, so it is not dropped while the pineapple lies waiting.
			if (manipulator)
			{
				AddModToShot(ScoreModLibrary.ModType.Pineapple);
				scoreModBundle.AccreditToEntity(manipulator);
			}
			Entity culprit = manipulator ? manipulator : source;

			Collider2D[] hits = new Collider2D[20];
			int hitsCount = Physics2D.OverlapCircleNonAlloc(transform.position, blastRadius, hits);
			for (int i = 0; i < hitsCount; i++)
			{
				Entity entity = hits[i].GetComponent<Entity>();
				if (!entity)
				{
					continue;
				}

				if (entity is Shaman shaman)
				{
					shaman.OverrideWarpOnExplosion(culprit);
				}
				TransferBundleTo(entity);
				Vector2 dir = (entity.transform.position - transform.position).normalized;
				entity.ApplyExplosionForce(dir * blastForce);
			}
		}

		Destroy(gameObject);
	}

	protected override void OnDecompose()
	{
		Explode(true);
	}

	private void OnTriggerEnter2D(Collider2D other)
	{
		if (scanForEntities && other.gameObject.GetComponent<Entity>())
		{
			Explode(true);
		}
	}
}
