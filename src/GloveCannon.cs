/*
 * Fires a punching glove and tracks a streak of longshots on different targets. The cannon sprite
 * is hidden on launch until OnGloveReturned. Update's timer ends the rapid-fire flag 0.75 s and
 * the streak 2 s after the last longshot.
 */
using UnityEngine;

public class GloveCannon : Weapon
{
    public PunchingGlove glovePrefab;
    
    private bool wasLastShotLongshot = false;
    private int consecutiveLongshots = 0;
    /// <summary>
    /// Grows every frame and is set to zero by OnLongshot.
    /// </summary>
    private float timeSinceLastLongshot = 0;

    private Entity lastEntityHit;
    private bool isRapidfireCombo;

    protected override void Update()
    {
        base.Update();

        timeSinceLastLongshot += Time.deltaTime;

        // If .75 seconds have passed since last longshot, disable rapid fire
        if (timeSinceLastLongshot > .75f)
        {
            isRapidfireCombo = false;
            
            // If 2 seconds has passed since last longshot, reset
            if (timeSinceLastLongshot > 2f)
            {
                ResetLongshotStreak();
            }
        }
    }

    public override Bullet Launch()
    {
        PunchingGlove bullet = Instantiate(glovePrefab, transform.position, Quaternion.identity);
        sr.color = Color.clear;

        return bullet;
    }

    /// <summary>
    /// Signals that a longshot was made.
    /// </summary>
    public void OnLongshot(Entity entity)
    {
        // Hitting the same entity twice in a row restarts the streak, so the count becomes 1
        // instead of growing.
        if (lastEntityHit == entity)
        {
            ResetLongshotStreak();
        }

        lastEntityHit = entity;

        // Rapid fire is set only when a new streak begins.
        if (consecutiveLongshots == 0)
        {
            isRapidfireCombo = true;
        }

        consecutiveLongshots++;
        timeSinceLastLongshot = 0;
    }

    public int GetConsecutiveLongshots()
    {
        return consecutiveLongshots;
    }

    public bool IsThirdLongshot()
    {
        // Example: longshots on A, B and C, each within 2 s of the last, give 3, so this returns
        // true.
        return consecutiveLongshots >= 3;
    }

    public void ResetLongshotStreak()
    {
        consecutiveLongshots = 0;
        lastEntityHit = null;
    }

    public bool IsRapidfireCombo()
    {
        return isRapidfireCombo;
    }

    public void OnSwappedAway()
    {
        ResetLongshotStreak();
    }

    public void OnGloveReturned()
    {
        sr.color = Color.white;
    }
}
