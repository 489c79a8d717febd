/*
 * Fires a volley of ground-item shots at the current target when the fire animation event arrives,
 * launching one per coroutine step. Aim quality shrinks with how hard the cannoneer is being
 * pushed, and drops to zero while it is slipping or outside the arena. The pineapple variants
 * react specially: the elite one shrugs off most explosion force with a clang, and either one
 * spawns a pineapple round once knocked out.
 */
using System.Collections;
using UnityEngine;

public class Cannoneer : RangedEnemy
{
    [Header("Cannoneer components")]
    [SerializeField] private SfxPlayer shatterSfx;
    [Header("Cannoneer references")]
    public GroundItemSpawn groundItemSpawnPrefab;
    [Header("Cannoneer variables")]
    [Range(1, 4)] public int bananasPerShot;
    [Range(0f, 5f)] public float accuracy;
    [Range(0, 10f)] public float minimumAccuracyAtForce = 10f;
    public override void Anim_Fire()
    {
        base.Anim_Fire();
        StartCoroutine(LaunchBananas());
    }

    /// <summary>
    /// Each iteration reads the target again, so later bananas in the volley follow a moving
    /// target.
    /// </summary>
    private IEnumerator LaunchBananas()
    {
        for (int i = 0; i < bananasPerShot; i++)
        {
            Vector2 targetPos;
            if (target)
            {
                targetPos = target.transform.position;
            }
            else
            {
                // With no target, the shot aims at the world origin.
                targetPos = Vector2.zero;
            }
                float acc = DetermineNetAccuracy();
            GroundItemSpawn shot = Instantiate(groundItemSpawnPrefab, transform.position, Quaternion.identity);
            shot.SetTargetPos(targetPos, acc);
            shot.SetSource(this);

            // A curse cast by a player makes that player the manipulator of every shot fired while
            // the curse lasts.
            if (curse != null && curse.source is Player player)
            {
                shot.RegisterManipulator(player);
            }
            
            cannonSfxPlayer.Play();
            // Shots are 0.1 s apart, so with bananasPerShot at 4 the last one leaves 0.3 s after
            // the first.
            yield return new WaitForSeconds(0.1f);
        }
    }
    
    // Lower accuracy if still stunned / outside of the arena
    private float DetermineNetAccuracy()
    {
        if (isOutOfArena || isSlipping)
        {
            return 0f;
        }

        // Accuracy falls linearly as the combined impact magnitude rises toward
        // minimumAccuracyAtForce: with accuracy 2, minimumAccuracyAtForce 10 and magnitude 5 the
        // clamp gives 0.5, so 1 is returned; at magnitude 10 or more it is 0.
        return accuracy * (1 - Mathf.Clamp(1f / minimumAccuracyAtForce * GetCombinedImpactVectors().magnitude, 0f, 1));
    }

    protected override void OnLand()
    {
        base.OnLand();
        // Passes the player count and 0.25f to every screenshake listener.
        EventManager<int, float>.Invoke(EventType.OnGlobalScreenshake, players.Count, 0.25f);
        shatterSfx.Play();
        
        // Play metal clang sfx if pineapple cannoneer is down
        if (enemyType == Enemy.EnemyType.ElitePineappleCannoneer)
        {
            GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.MetalClang);
        }
    }

    public override void ApplyExplosionForce(Vector3 force)
    {
        if (enemyType == Enemy.EnemyType.ElitePineappleCannoneer && !isSlipping)
        {
            // A non-slipping elite takes a quarter of the push, so (8,0,0) becomes (2,0,0); while
            // slipping it takes the full force.
            force *= 0.25f;
            GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.MetalClang);
        }
        base.ApplyExplosionForce(force);
    }

    protected override void HandleKnockout(Entity culprit)
    {
        base.HandleKnockout(culprit);
        if (enemyType == Enemy.EnemyType.PineappleCannoneer || enemyType == Enemy.EnemyType.ElitePineappleCannoneer)
        {
            ItemSpawnManager.instance.SpawnPineappleRound(this);
        }
    }
}
