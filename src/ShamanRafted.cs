using UnityEngine;

/// <summary>
/// Shaman that hops between two rafts, always warping onto the raft farther from where it stands.
/// </summary>
public class ShamanRafted : Shaman
{
    [SerializeField] private Raft secondRaft;

    protected override void Start()
    {
        base.Start();

        if (raft) //detach the Raft so that it doesn't die instantly when the Shaman is destroyed
        {
            raft.transform.SetParent(null, true); //Raft is a child of Shaman
            secondRaft.transform.SetParent(null, true); //Raft is a child of Shaman
            // Mirrors the second raft through the arena center.
            secondRaft.transform.position *= -1;
        }
    }
    protected override void Warp()
    {
        base.Warp();
    }
    protected override Vector2 DetermineWarpDestination()
    {
        float distToFirstRaft = Vector2.Distance(transform.position, raft.transform.position);
        float distToSecondRaft = Vector2.Distance(transform.position, secondRaft.transform.position);
        return distToFirstRaft < distToSecondRaft ? secondRaft.transform.position : raft.transform.position;

    }
    protected override Vector3 WalkTargetPos()
    {
        return spawnPos;
    }
    public override bool IsOnRaft()
    {
        // True if on either raft; secondRaft is read even when raft is missing.
        return raft && raft.IsOccupiedBy(this) || secondRaft.IsOccupiedBy(this);
    }
}
