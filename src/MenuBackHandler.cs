/*
 * Routes a UI cancel on this selected object to the menu's back action.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MenuBackHandler : MonoBehaviour, ICancelHandler
{
    public void OnCancel(BaseEventData eventData)
    {
        MainUIController.instance.OnBack();
    }
}
