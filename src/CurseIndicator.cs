/*
 * Shows or hides a curse marker; a null sprite leaves the previous image in place.
 */
using UnityEngine;

public class CurseIndicator : MonoBehaviour
{
    [SerializeField] private SpriteRenderer curseSr;
    public void ToggleShow(bool show, Sprite sprite = null)
    {
        gameObject.SetActive(show);
        if (sprite)
        {
            curseSr.sprite = sprite;
        }
    }
}
