// Stands in for the engine's uGUI (UnityEngine.UI), its events (UnityEngine.Events) and drag
// interfaces (UnityEngine.EventSystems), as far as the cross-promo scripts use them. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            this.listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction a in this.listeners.ToArray())
            {
                a();
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent
        {
        }

        readonly ButtonClickedEvent clicked = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return this.clicked; }
        }
    }

    public class Image : MonoBehaviour
    {
        [SerializeField]
        Sprite m_Sprite;

        public Sprite sprite { get { return this.m_Sprite; } set { this.m_Sprite = value; } }
    }

    public class Text : MonoBehaviour
    {
        [SerializeField]
        string m_Text = "";

        public string text { get { return this.m_Text; } set { this.m_Text = value; } }
    }

    public class ScrollRect : MonoBehaviour
    {
        /// <summary>
        /// Only stores the value; in Unity it is read from and moves the content's position, and
        /// nothing scrolls here.
        /// </summary>
        public float horizontalNormalizedPosition { get; set; }
    }
}
