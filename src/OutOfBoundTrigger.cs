/*
 * Reports the configured border to any Player that enters this trigger.
 */
using UnityEngine;

public class OutOfBoundTrigger : MonoBehaviour
{
    public Border border;

    private void OnTriggerEnter2D(Collider2D other)
    {
        var p = other.gameObject.GetComponent<Player>();

        if (p) p.OnOutOfBoundTrigger(border);
    }
}
