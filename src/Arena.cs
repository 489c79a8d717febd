using UnityEngine;

/// <summary>
/// The circular arena around the origin, tagged "Arena"; its trigger collider is the ground entities
/// stand on. PlaySessionManager grows it with the player count.
/// </summary>
public class Arena : MonoBehaviour
{
    [SerializeField] private float baseArenaSize = 6f;
    private float arenaSizeMtp = 1f;
    private CircleCollider2D c2d;

    private void Awake()
    {
        c2d = GetComponent<CircleCollider2D>();
    }

    public void SetArenaSize(float mtp)
    {
        arenaSizeMtp = mtp;
        c2d.radius = GetArenaSize();
        // Enemy KO checks, spawns and snipe distances read the session's arenaSize, so it follows.
        PlaySessionManager.instance.arenaSize = GetArenaSize();
    }

    public float GetArenaSizeMtp()
    {
        return arenaSizeMtp;
    }

    /// <summary>
    /// The arena radius in world units.
    /// </summary>
    public float GetArenaSize()
    {
        return baseArenaSize * arenaSizeMtp;
    }

    public bool IsOutOfArena(Entity entity)
    {
        return Vector2.Distance(entity.transform.position, transform.position) > GetArenaSize();
    }
}
