using UnityEngine;

/// <summary>
/// A one-shot sound that outlives the object it belongs to: when triggered it leaves its parent,
/// plays its clip and destroys itself once the clip has finished.
/// </summary>
public class VolatileSFXPlayer : MonoBehaviour
{
    private AudioSource audioSource;
    private bool isTriggered;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    private void Update()
    {
        if (isTriggered && !audioSource.isPlaying)
        {
            Destroy(gameObject);
        }
    }

    public void Trigger()
    {
        // Detached first, as the parent destroys itself right after triggering this.
        transform.SetParent(null);
        audioSource.Play();
        isTriggered = true;
    }
}
