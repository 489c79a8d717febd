// Stand-in for Unity (UnityEngine.UI and TextMeshPro): state-only components; nothing is laid out or drawn.
// Extras for the host: Button.onClick is a System.Action field and Button.Click() presses the button.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
        }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        /// <summary>Turning it off drops the EventSystem selection from this object, as in Unity.</summary>
        public bool interactable
        {
            get => m_Interactable;
            set
            {
                m_Interactable = value;
                if (!value && EventSystem.current != null && EventSystem.current.currentSelectedGameObject == gameObject)
                    EventSystem.current.SetSelectedGameObject(null);
            }
        }

        public void Select()
        {
            if (EventSystem.current == null)
                return;
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        /// <summary>Extra: Unity's onClick event as a plain delegate; the host adds the scene's listeners.</summary>
        public Action onClick;

        /// <summary>Extra: a click, as Unity does it: only when active, enabled and interactable.</summary>
        public void Click()
        {
            if (isActiveAndEnabled && interactable)
                onClick?.Invoke();
        }
    }

    public class Slider : Selectable
    {
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public Vector2 normalizedPosition;

        public float verticalNormalizedPosition
        {
            get => normalizedPosition.y;
            set => normalizedPosition = new Vector2(normalizedPosition.x, value);
        }
    }
}

namespace TMPro
{
    public abstract class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public string text;
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
