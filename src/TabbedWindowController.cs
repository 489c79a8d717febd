using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Base for menu windows with tabs: moving left or right switches to the previous or next tab of
/// the window's tab strip. Subclasses add their own handling for up and down.
/// </summary>
public class TabbedWindowController : MonoBehaviour, IMoveHandler
{
    public WindowTabber windowTabber;

    public virtual void OnMove(AxisEventData eventData)
    {
        if (eventData.moveDir == MoveDirection.Left)
            windowTabber.ToPreviousTab();
        else if (eventData.moveDir == MoveDirection.Right)
            windowTabber.ToNextTab();
    }
}
