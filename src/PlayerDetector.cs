using UnityEngine;

public class PlayerDetector : MonoBehaviour
{
	public float detectionRadius = 1.5f;

	private Enemy enemy;

	private bool scanForTarget = true;

    private void Awake()
    {
        // The Enemy may sit on this object or any parent.
        enemy = GetComponentInParent<Enemy>();
    }

    private void Update()
    {
        if (!CanTackle())
		{
			return;
		}

		// Position is read before the Entity check, so enemy.target must be set whenever CanTackle
		// passes.
		if (Vector2.Distance(transform.position, enemy.target.transform.position) < detectionRadius && enemy.target is Entity entity)
        {
            enemy.Tackle(entity);
            scanForTarget = false; // Stop scanning temporarily after initiating a tackle

            // Coroutine to resume scanning after a delay
            StartCoroutine(ResumeScanningAfterDelay());
        }
    }

    private bool CanTackle()
    {
		// Flag first, so the enemy isn't consulted during the post-tackle wait.
		return scanForTarget && enemy.CanTackle();
    }

    private System.Collections.IEnumerator ResumeScanningAfterDelay()
    {
        yield return new WaitForSeconds(enemy.tackleChargeTime + enemy.tackleRecoverTime + 0.5f); // Wait for the tackle action to complete plus a buffer
        scanForTarget = true; // Reset scanning
    }
}
