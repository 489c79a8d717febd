// Stand-in for Unity (UnityEngine.EventSystems): the EventSystem keeps the selection and, through the extras
// Submit/Move/Cancel (called by the input stand-in), delivers UI events to the
// handler components of the selected object, as Unity's input module does.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        /// <summary>Enabled EventSystems in the order they were enabled; the first is current.</summary>
        private static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        private GameObject selected;

        public static EventSystem current
        {
            get
            {
                enabledSystems.RemoveAll(s => s == null);
                return enabledSystems.Count > 0 ? enabledSystems[0] : null;
            }
        }

        /// <summary>Kept while the EventSystem is off; its object may since have been destroyed or deactivated.</summary>
        public GameObject currentSelectedGameObject => selected;

        /// <summary>Selected when the EventSystem is enabled with nothing selected, as Unity's UI input module does
        /// when it is activated.</summary>
        public GameObject firstSelectedGameObject { get; set; }

        private void OnEnable()
        {
            enabledSystems.Add(this);
            if (selected == null)
                SetSelectedGameObject(firstSelectedGameObject);
        }

        private void OnDisable()
        {
            enabledSystems.Remove(this);
        }

        /// <summary>Selects <paramref name="selected"/> and sends ISelectHandler.OnSelect to it (if active).</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selected == this.selected)
                return;
            this.selected = selected;
            BaseEventData data = new BaseEventData(this);
            Execute<ISelectHandler>(selected, h => h.OnSelect(data));
        }

        /// <summary>Extra (the UI submit action): presses the Buttons on the selected object.</summary>
        public void Submit()
        {
            Execute<Button>(selected, b => b.Click());
        }

        /// <summary>Extra (the UI navigate action): sends IMoveHandler.OnMove to the selected object's handlers; when it has
        /// none, selection moves to the next (Down/Right) or previous (Up/Left) active interactable Selectable in
        /// hierarchy order.</summary>
        public void Move(MoveDirection direction)
        {
            if (selected == null || !selected.activeInHierarchy)
                return;
            AxisEventData data = new AxisEventData(this) { moveDir = direction };
            if (Execute<IMoveHandler>(selected, h => h.OnMove(data)))
                return;

            List<Selectable> order = new List<Selectable>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.transform.parentField == null)
                    CollectSelectables(go.transform, order);
            }
            int index = order.FindIndex(s => s.gameObject == selected);
            int step = direction == MoveDirection.Down || direction == MoveDirection.Right ? 1 : -1;
            for (int i = index + step; index >= 0 && i >= 0 && i < order.Count; i += step)
            {
                if (order[i].interactable && order[i].gameObject != selected)
                {
                    order[i].Select();
                    return;
                }
            }
        }

        /// <summary>Extra (the UI cancel action): sends ICancelHandler.OnCancel to the selected object or, when it has no
        /// handler, to the nearest parent that has one.</summary>
        public void Cancel()
        {
            BaseEventData data = new BaseEventData(this);
            for (Transform t = selected ? selected.transform : null; t != null; t = t.parentField)
            {
                if (Execute<ICancelHandler>(t.gameObject, h => h.OnCancel(data)))
                    return;
            }
        }

        /// <summary>Active, enabled Selectables under <paramref name="t"/>, depth-first, parents before children.</summary>
        private static void CollectSelectables(Transform t, List<Selectable> order)
        {
            if (!t.gameObject.activeInHierarchy)
                return;
            foreach (Component c in t.gameObject.components)
            {
                if (c is Selectable s && s.enabled)
                    order.Add(s);
            }
            foreach (Transform child in t.children)
            {
                CollectSelectables(child, order);
            }
        }

        /// <summary>Calls <paramref name="call"/> on every component of an active <paramref name="target"/> that is a
        /// <typeparamref name="T"/> (Behaviours only when enabled), as Unity's ExecuteEvents.Execute; false if there was none.</summary>
        private static bool Execute<T>(GameObject target, Action<T> call) where T : class
        {
            if (target == null || !target.activeInHierarchy)
                return false;
            bool any = false;
            foreach (Component c in target.components.ToArray())
            {
                if (c is T handler && !(c is Behaviour b && !b.isActiveAndEnabled))
                {
                    any = true;
                    call(handler);
                }
            }
            return any;
        }
    }

    public abstract class AbstractEventData
    {
    }

    public class BaseEventData : AbstractEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public MoveDirection moveDir { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 scrollDelta { get; }
    }

    public enum MoveDirection
    {
        Left,
        Up,
        Right,
        Down
    }

    public interface ICancelHandler
    {
        void OnCancel(BaseEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface ISelectHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public interface IScrollHandler
    {
        void OnScroll(PointerEventData eventData);
    }

    public interface IMoveHandler
    {
        void OnMove(AxisEventData eventData);
    }
}
