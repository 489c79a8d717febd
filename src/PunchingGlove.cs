/*
 * A glove fired by a glove cannon that stretches a spring back to its owner, flies out until it
 * hits a monkey or reaches its range, then returns and is destroyed near the owner. Hits beyond
 * 90% of the range count as longshots: they raise knockback, feed the cannon's streak, add score
 * mods and show a streak label. Short hits and misses end the streak, and the cannon is told when
 * the glove returns.
 */
using UnityEngine;

public class PunchingGlove : Bullet
{
    private bool returnToPlayer;
    private Collider2D c2d;
    private SpriteRenderer sr;
    [SerializeField] private Transform spring;
    [SerializeField] private SpriteRenderer impactSplash;
    [SerializeField] private SpriteRenderer extraImpactSplash;
    [SerializeField] private ParticleSystem impactParticles;
    [SerializeField] private TMPro.TMP_Text counterLabel;
    private GloveCannon gloveCannon;
    private bool wasLongshot;

    protected override void Awake()
    {
        base.Awake();
        c2d = GetComponent<Collider2D>();
        sr = GetComponentInChildren<SpriteRenderer>();
    }
    
    protected override void Start()
    {
        base.Start();
        // Assumes the weapon is a GloveCannon; any other weapon type would throw here.
        gloveCannon = (GloveCannon) weapon;
    }

    protected override void Update()
    {
        base.Update();
        
        Vector2 direction = transform.position - weapon.owner.transform.position;
        // The glove sprite and the spring both point along the owner-to-glove direction.
        float zAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        sr.transform.rotation = Quaternion.Euler(0f, 0f, zAngle);

        float dist = Vector2.Distance(transform.position, weapon.owner.transform.position);
        spring.rotation = Quaternion.Euler(0f, 0f, zAngle);
        // At distance 3 the spring scales to (1, 1.8); at 6 it becomes (2, 0.6), stretching longer
        // and thinner as the glove travels.
        spring.localScale =  new Vector3(dist / 3f, (7.5f - 1f * dist) / 2.5f, 0.33f);

        if (!returnToPlayer) return;
        rb.linearVelocity = (weapon.owner.transform.position - transform.position).normalized * 20;
        // Once within 0.2 units of the owner the glove is consumed; a trip without a longshot
        // resets the streak before the cannon is told it returned.
        if (Vector2.Distance(transform.position, weapon.owner.transform.position) < .2f)
        {
            if (!wasLongshot)
            {
                gloveCannon.ResetLongshotStreak();
            }
            gloveCannon.OnGloveReturned();
            Destroy(gameObject);
        }
    }

    private void ReturnToPlayer()
    {
        if (returnToPlayer) return;
        returnToPlayer = true;
        // Turning the collider off keeps the return trip from hitting anything, and the early
        // return makes repeat calls harmless.
        c2d.enabled = false;
    }

    protected override void OnMaxDistanceReached()
    {
        ReturnToPlayer();
    }

    protected override void OnContactWithMonkey(Entity entity)
    {
        // With maxTravelDistance 10, a hit counts as a longshot only beyond 9 units from where the
        // glove started.
        if (Vector2.Distance(transform.position, startPos) > maxTravelDistance * 0.9f)
        {
            entity.ChangeExpression(Expression.Shocked, 0.5f);
            impactSplash.gameObject.SetActive(true);
            impactSplash.transform.SetParent(null);
            impactSplash.transform.rotation = Quaternion.identity;
            wasLongshot = true;
            gloveCannon.OnLongshot(entity);
            // The streak is read after OnLongshot registers this hit; at 3 the force gains 1 +
            // 3·0.5 = 2.5×, at 4 it gains 3×.
            if (gloveCannon.GetConsecutiveLongshots() >= 3)
            {
                impactForceMtp *= (1 + gloveCannon.GetConsecutiveLongshots() * 0.5f);
                EventManager<int, float, bool>.Invoke(EventType.OnImpact, weapon.owner.GetPlayerConfig().playerIndex, 40f, true);
                extraImpactSplash.gameObject.SetActive(true);
                ScoreMod mod;
                if (gloveCannon.IsRapidfireCombo())
                {
                    mod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.LongPunchComboFast);
                    // A rapid-fire combo scores twice the streak length, otherwise the streak
                    // length itself.
                    mod.basePoints = gloveCannon.GetConsecutiveLongshots() * 2;
                }
                else
                {
                    mod = ScoreModLibrary.instance.FetchMod(ScoreModLibrary.ModType.LongPunchCombo);
                    mod.basePoints = gloveCannon.GetConsecutiveLongshots();
                }
                entity.AddModToShot(mod);
            }
            else
            {
                // A longshot below a streak of 3 gets a flat 1.5× force and the plain long-punch
                // mod.
                impactForceMtp *= 1.5f;
                EventManager<int, float, bool>.Invoke(EventType.OnImpact, weapon.owner.GetPlayerConfig().playerIndex, 20f, true);
                entity.AddModToShot(ScoreModLibrary.ModType.LongPunch);
            }
        }
        else
        {
            EventManager<int, float, bool>.Invoke(EventType.OnImpact, weapon.owner.GetPlayerConfig().playerIndex, 5f, true);
            // Short hits send the smallest impact and end the streak.
            gloveCannon.ResetLongshotStreak();
        }
        
        // The target's own glove multiplier scales the force after any longshot bonus; targets
        // that resist the glove grin.
        impactForceMtp *= entity.gloveForceMtp;
        if (entity.gloveForceMtp < 1f)
        {
            entity.ChangeExpression(Expression.Grinning, 0.5f);
        }


        switch (gloveCannon.GetConsecutiveLongshots())
        {
            case 0:
            case 1:
                // Streaks of 0 or 1 clear the label; 2, 3 and higher get escalating text and
                // colours.
                counterLabel.text = "";
                break;
            case 2:
                counterLabel.text = "2!";
                counterLabel.color = GameManager.instance.goodColour;
                break;
            case 3:
                counterLabel.text = "3!!";
                counterLabel.color = GameManager.instance.greatColour;
                break;
            default:
                counterLabel.text = gloveCannon.GetConsecutiveLongshots() + "!!!";
                counterLabel.color = GameManager.instance.awesomeColour;
                break;
        }

        base.OnContactWithMonkey(entity);
        // Base contact handling runs first with the final force, then the glove heads home.
        ReturnToPlayer();
    }
}
