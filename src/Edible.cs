using UnityEngine;

/// <summary>
/// Base class for ground items that can be eaten by players or enemies.
/// </summary>
public class Edible : GroundItem
{
	#region Variables
	/// <summary>
	/// Set in Awake and used again in OnDestroy to deregister, so an Edible needs an
	/// ItemSpawnManager in the scene when it wakes.
	/// </summary>
	protected ItemSpawnManager itemSpawnManager;

	public Expression expressionOnEating = Expression.Smiling;

	//The enemy currently eating this food.
	//This is necessary to stop two enemies from trying to eat a single food item.
	private Enemy beingEatenByEnemy = null;
	#endregion

	protected override void Awake()
	{
		base.Awake();
		animator = GetComponent<Animator>();
		itemSpawnManager = FindObjectOfType<ItemSpawnManager>();
		itemSpawnManager.Register(this);
	}

	public virtual void OnEaten(Entity entity)
	{
		GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.EatApple);
		entity.ChangeExpression(expressionOnEating, 0.75f);
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		if (!scanForEntities)
		{
			return;
		}

		Entity entity = other.gameObject.GetComponent<Entity>();

		if (entity is Player player)
		{
			// Players get OnEaten on every physics step while they overlap, so a subclass must
			// destroy itself or stop scanning to avoid repeats.
			OnEaten(player);
		}
		else if (entity is Enemy enemy)
		{
			// Only the first enemy to touch free food starts eating; later enemies are ignored
			// until ClearEatingMonkey or ResumeCountdown frees it.
			if (!beingEatenByEnemy)
			{
				//Pause the despawn counter, so an enemy that collides with a piece of ground food and then leaves (because it is obscured by ground tiles)
				//can't circumvent the despawn timer indefinitely, or it would become a very powerful runaway enemy.

				doCountDown = false;
				enemy.StartEating(this);
			}
		}
	}

	/// <summary>
	/// Resumes the despawn timer.
	/// </summary>
	public void ResumeCountdown()
	{
		doCountDown = true;
		beingEatenByEnemy = null;
	}

	public override void Anim_DestroyGameObject()
	{
		// Raised before the object is destroyed so the spawn manager counts the miss while this
		// item still exists.
		EventManager.Invoke(EventType.OnBerryDespawned);
		base.Anim_DestroyGameObject();
	}

	public void RegisterEatingMonkey(Enemy enemy)
	{
		beingEatenByEnemy = enemy;
	}

	public void ClearEatingMonkey()
	{
		beingEatenByEnemy = null;
	}

	public bool IsEdible()
	{
		// Stays true only until the countdown reaches despawnTime; paused time while an enemy eats
		// does not count.
		return timeAlive < despawnTime;
	}

	public bool IsBeingEaten()
	{
		return beingEatenByEnemy;
	}

	public Enemy GetEatingMonkey()
	{
		return beingEatenByEnemy;
	}

	private void OnDestroy()
	{
		itemSpawnManager.Deregister(this);
	}
}
