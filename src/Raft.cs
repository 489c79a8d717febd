using UnityEngine;

/// <summary>
/// A floating platform a rafted enemy rides outside the arena. Touching it counts as standing on the
/// arena (Entity.OnTriggerEnter2D), and an enemy on it is not knocked out for being too far out.
/// </summary>
public class Raft : MonoBehaviour
{
    private CircleCollider2D c2d;

    private void Awake()
    {
        c2d = GetComponent<CircleCollider2D>();
    }

    public bool IsOccupiedBy(Enemy enemy)
    {
        return Vector2.Distance(enemy.transform.position, transform.position) <= c2d.radius;
    }

    /// <summary>
    /// Removes the raft once its rider is knocked out.
    /// </summary>
    public void Despawn()
    {
        Destroy(gameObject);
    }
}
