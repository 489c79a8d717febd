/*
 * Carries an item through a landing animation. SetTargetPos turns an accuracy value into a landing
 * radius, and DetermineRandomLandingPos moves the object to a random point within that radius.
 * SpawnObject creates the prefab and passes on the source and, for pineapples, the manipulating
 * player, then destroys this object. The source and manipulator must be set before SpawnObject
 * runs.
 */
using UnityEngine;

public class GroundItemSpawn : PhysicalObject
{
    public string landingAnimName = "cannoneer-shot-land";
    private Animator animator;
    private Vector2 targetPos;
    public PhysicalObject objectPrefab;
    private VolatileSFXPlayer sfxPlayer;
    private float landingRadius;
    public bool skipFlyUpAnim = false;
    private Entity source;
    private Player manipulator;

    protected override void Awake()
    {
        base.Awake();
        animator = GetComponent<Animator>();
        sfxPlayer = GetComponentInChildren<VolatileSFXPlayer>();
    }

    private void Start()
    {
        if (skipFlyUpAnim)
        {
            // Skips straight to the landing animation instead of the fly-up.
            animator.Play(landingAnimName);
        }
    }

    public void SetTargetPos(Vector2 pos, float accuracy)
    {
        targetPos = pos;
        // Higher accuracy gives a tighter circle. Example: accuracy 3 gives radius 2; accuracy 0
        // or below gives 5 or more, which means anywhere in the arena.
        landingRadius = 5f - accuracy;
    }

    public void DetermineRandomLandingPos()
    {
        if (landingRadius < 5f)
        {
            transform.position = PlaySessionManager.instance.GetRandomPointAroundPos(targetPos, landingRadius);
        }
        else
        {
            transform.position = PlaySessionManager.instance.GetRandomPointInArena();
        }
    }

    public void SpawnObject()
    {
        if (sfxPlayer)
        {
            sfxPlayer.Trigger();
        }
        var spawn = Instantiate(objectPrefab, transform.position, Quaternion.identity);
        if (spawn is GroundItem item)
        {
            item.SetSource(source);
            if (manipulator)
            {
                if (item is Pineapple pineapple)
                {
                    pineapple.SetManipulator(manipulator);
                }
            }
        }
        // This spawner object is destroyed once the item exists.
        Destroy(gameObject);
    }

    public void SetSource(Entity entity)
    {
        source = entity;
    }

    public void RegisterManipulator(Player player)
    {
        manipulator = player;
    }
}
