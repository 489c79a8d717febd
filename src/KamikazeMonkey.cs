/*
 * Turns a monkey into one that explodes into a pineapple, once only. It explodes when a hostile
 * force exceeds the threshold or when its own tackle lands. The pineapple appears halfway toward
 * the source, and the hat sprite is destroyed.
 */
using UnityEngine;

public class KamikazeMonkey : Enemy
{
    [Header("Kamikaze Monkey")]
    public Pineapple pineapplePrefab;
    public SpriteRenderer pineappleHat;
    public int forceThresholdForExplosion = 100;

    private bool canExplode = true;

    public override void ApplyHostileForce(PhysicalObject source, Vector2 force, float friction = 0.87F)
    {
        base.ApplyHostileForce(source, force, friction);
        if (force.magnitude > forceThresholdForExplosion)
        {
            Explode(source);
        }
    }

    protected override void OnTackleForceApplied(Entity entity)
    {
        base.OnTackleForceApplied(entity);
        Explode(entity);
    }

    void Explode(PhysicalObject source)
    {
        if (!canExplode)
        {
            return;
        }
        // Midpoint between the two. Example: source at (4,0) and self at (0,0) give (2,0).
        Vector2 spawnUpon = (source.transform.position - transform.position) / 2f + transform.position;
        Instantiate(pineapplePrefab, spawnUpon, Quaternion.identity);
        Destroy(pineappleHat.gameObject);
        // Cleared, so later hits cannot spawn a second pineapple or destroy the hat again.
        canExplode = false;
    }
}
