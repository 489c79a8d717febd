using UnityEngine;

/// <summary>
/// Plays the sounds of one object through the AudioSource beside it.
/// </summary>
public class SfxPlayer : MonoBehaviour
{
    private AudioSource audioSource;

    private void Awake()
    {
        audioSource = GetComponent<AudioSource>();
    }

    public void Play()
    {
        audioSource.pitch = 1f;
        audioSource.Play();
    }

    /// <summary>
    /// Plays the clip with its pitch shifted at random by up to pitchVar either way.
    /// </summary>
    public void Play(float pitchVar)
    {
        audioSource.pitch = 1 + Random.Range(-pitchVar, pitchVar);
        audioSource.Play();
    }

    public void PlayOneShot(AudioClip clip)
    {
        audioSource.PlayOneShot(clip);
    }

    public void SetClip(AudioClip clip)
    {
        audioSource.clip = clip;
    }
}
