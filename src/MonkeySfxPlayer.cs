using UnityEngine;

/// <summary>
/// Plays a monkey's screeches. Callers pick screeches 0, 1 and 3 by index, so a monkey needs at
/// least four.
/// </summary>
public class MonkeySfxPlayer : MonoBehaviour
{
    [SerializeField] private AudioClip[] screeches;
    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void PlayRandomScreech()
    {
        PlayScreech(Random.Range(0, screeches.Length));
    }

    public void PlayScreech(int index)
    {
        audioSource.PlayOneShot(screeches[index]);
    }
}
