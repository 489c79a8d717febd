/// <summary>
/// The berry kind of Edible, dropped on KOs. A player eating one counts as a collected berry, which
/// berry scoring (ItemSpawnManager) and co-op revival (PlaySessionManager.CheckRevive) wait on.
/// </summary>
public class Berry : Edible
{
	public override void OnEaten(Entity entity)
	{
		base.OnEaten(entity);
		if (entity is Player)
		{
			EventManager.Invoke(EventType.OnBerryCollected);
		}
		// Scanning stops first, as OnTriggerStay2D would otherwise feed it again before the destroy.
		scanForEntities = false;
		Destroy(gameObject);
	}
}
