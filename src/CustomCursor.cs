using UnityEngine;

/// <summary>
/// The in-world aim cursor shown instead of the system cursor while a player aims with the mouse.
/// </summary>
public class CustomCursor : MonoBehaviour
{
    public void ToggleShow(bool show)
    {
        gameObject.SetActive(show);
    }

    public void UpdatePosition(Vector3 worldPos)
    {
        // Kept on the sprite plane; the camera conversion leaves the camera's depth in z.
        transform.position = new Vector3(worldPos.x, worldPos.y, 0f);
    }
}
