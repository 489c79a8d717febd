/*
 * Tells a Player when its collider enters this trigger area and asks it to warp when it leaves;
 * other colliders are ignored.
 */
using UnityEngine;

public class InsideBoundsTrigger : MonoBehaviour
{
    private void OnTriggerEnter2D(Collider2D other)
    {
        var p = other.gameObject.GetComponent<Player>();

        if (p) p.OnInsideBoundsTrigger();
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        var p = other.gameObject.GetComponent<Player>();

        if (p) p.TryWarp();
    }
}
