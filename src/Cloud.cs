using UnityEngine;

/// <summary>
/// A background cloud placed by CloudGenerator, which picks its sprite.
/// </summary>
public class Cloud : MonoBehaviour
{
    private SpriteRenderer sr;

    private void Awake()
    {
        sr = GetComponent<SpriteRenderer>();
    }

    public void AssignSprite(Sprite sprite)
    {
        sr.sprite = sprite;
    }
}
