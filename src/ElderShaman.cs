/*
 * A shaman that makes other enemies invincible and tracks which ones it protects. On Start it
 * shields either the costliest vulnerable enemy or every enemy, and it also shields any entity
 * announced through the protected-by-elite-shaman event. When a protected enemy is knocked out it
 * is dropped from the list with a sound, and when the shaman itself is knocked out it broadcasts
 * an event that removes Invincible curse projectiles.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ElderShaman : Shaman
{
    private readonly List<Entity> protectedEntities = new List<Entity>();
    [Header("Elder Shaman")] 
    public bool protectAllOnSpawn;
    public bool protectOnlyMVE;

    protected override void Awake()
    {
        base.Awake();
        EventManager<Entity>.AddListener(EventType.OnProtectedByEliteShaman, ProtectEntity);
        EventManager<Enemy>.AddListener(EventType.OnMonkeyKOd, RemoveEnemyProtection);
    }

    protected override PhysicalObject FindNewTarget()
    {
        int maxSpawnCost = 0;
        Enemy mveCandidate = null;
        // Picks the non-invincible enemy with the highest spawnCost, excluding itself; on a tie
        // the first one found wins.
        List<Enemy> enemies = FindObjectsOfType<Enemy>().Where(e =>
        {
            return !e.IsInvincible() && e != this;
        }).ToList();

        foreach (Enemy enemy in enemies)
        {
            // The strict comparison against a starting 0 means enemies whose spawnCost is 0 are
            // never chosen, so null comes back when no positive cost exists.
            if (enemy.spawnCost > maxSpawnCost)
            {
                maxSpawnCost = enemy.spawnCost;
                mveCandidate = enemy;
            }
        }

        if (!mveCandidate)
        {
            return null;
        }

        return mveCandidate;
    }

    protected override void Start()
    {
        base.Start();
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.Invincible);
        // protectOnlyMVE wins over protectAllOnSpawn when both are set.
        if (protectOnlyMVE)
        {
            if (FindNewTarget() is Entity newTarget)
            {
                ProtectEntity(newTarget);
            }
        }
        else if (protectAllOnSpawn)
            foreach (var enemy in FindObjectsOfType<Enemy>())
            {
                // Already-invincible enemies are included here; ProtectEntity skips only the
                // shaman itself.
                ProtectEntity(enemy);
            }
    }

    private void ProtectEntity(Entity entity)
    {
        if (entity == this) return;
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.Invincible);
        protectedEntities.Add(entity);
        entity.MakeInvincible();
    }

    private void RemoveEnemyProtection(Enemy enemy)
    {
        // Enemies this shaman never protected are ignored, so other shamans' charges make no lift
        // sound.
        if (!protectedEntities.Contains(enemy)) return;
        protectedEntities.Remove(enemy);
        GlobalSfxPlayer.instance.Play(GlobalSfxPlayer.SFX.InvincibleLift);
    }

    protected override void HandleKnockout(Entity culprit)
    {
        base.HandleKnockout(culprit);
        // CurseProjectile listens for this and destroys projectiles carrying an Invincible curse.
        EventManager.Invoke(EventType.OnEliteShamanKO);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager<Entity>.RemoveListener(EventType.OnProtectedByEliteShaman, ProtectEntity);
        EventManager<Enemy>.RemoveListener(EventType.OnMonkeyKOd, RemoveEnemyProtection);
    }
}
