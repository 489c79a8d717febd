using UnityEngine;

/// <summary>
/// Item lying in the arena that decomposes after a set time.
/// </summary>
public class GroundItem : PhysicalObject
{
	#region Variables
	protected Animator animator;

	public Entity source { get; protected set; } //The Entity that spawns this object.

	/// <summary>
	/// Seconds of counted time before the item starts decomposing.
	/// </summary>
	public float despawnTime = 8.0f;
	protected float timeAlive = 0.0f;

	protected bool doCountDown = true;
	protected bool scanForEntities = true;
	#endregion

	protected override void Update()
	{
		base.Update();
		if (doCountDown)
		{
			timeAlive += Time.deltaTime;
			if (timeAlive >= despawnTime)
			{
				// Runs every frame once the limit is passed, so the trigger is set repeatedly
				// until the animation stops scanning or destroys the object.
				animator.SetTrigger("decompose");
				OnDecompose();
			}
		}
	}

	protected virtual void OnDecompose()
	{

	}

	//Called via animation events.
	public void Anim_DisableScan()
	{
		scanForEntities = false;
	}

	public virtual void Anim_DestroyGameObject()
	{
		Destroy(gameObject);
	}

	public void SetSource(Entity entity)
	{
		source = entity;
	}
}
