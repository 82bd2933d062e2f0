// Stand-in for UnityEngine.EventSystems: the event system (selection, pointer-over-UI test), EventTrigger and the pointer events.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }

    public enum EventTriggerType
    {
        PointerEnter = 0, PointerExit = 1, PointerDown = 2, PointerUp = 3, PointerClick = 4, Drag = 5, Drop = 6, Scroll = 7,
        UpdateSelected = 8, Select = 9, Deselect = 10, Move = 11, InitializePotentialDrag = 12, BeginDrag = 13, EndDrag = 14,
        Submit = 15, Cancel = 16
    }

    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler : IEventSystemHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            currentInputModule = eventSystem;
        }

        internal EventSystem currentInputModule { get; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    /// <summary>The scene's event system: EventSystem.current is the last one enabled.</summary>
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();
        GameObject selected;

        static EventSystem()
        {
            Engine.Resetting += () => systems.Clear();
        }

        public static EventSystem current
        {
            get => systems.Count > 0 ? systems[systems.Count - 1] : null;
            set
            {
                systems.Remove(value);
                if (value != null)
                {
                    systems.Add(value);
                }
            }
        }

        protected virtual void OnEnable() => current = this;

        protected virtual void OnDisable() => systems.Remove(this);

        public GameObject currentSelectedGameObject => selected != null ? selected : null;

        /// <summary>
        /// The selection is only stored here: no deselect or select events are sent, unlike Unity,
        /// which sends them to the old and new selected objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => this.selected = selected;

        /// <summary>Whether the pointer is over an active UI graphic that takes pointer hits.</summary>
        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);

        /// <summary>
        /// The pointer id is ignored, and the mouse position is tested against every Graphic in the
        /// scene, unlike Unity, which asks the current input module about the pointer with that id.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId)
        {
            Vector2 p = Input.mousePosition;
            foreach (Graphic g in FindObjectsOfType<Graphic>())
            {
                if (g.raycastTarget && g.isActiveAndEnabled && g.canvas != null && g.canvas.isActiveAndEnabled && g.ContainsScreenPoint(p))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>Calls the callbacks set for each kind of pointer event that reaches this object.</summary>
    public class EventTrigger : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData>
        {
        }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers { get; set; } = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry e in triggers.ToArray())
            {
                if (e.eventID == id)
                {
                    e.callback?.Invoke(eventData);
                }
            }
        }

        /// <summary>
        /// Only click, down and up entries are ever run here; entries for the other event kinds are
        /// never called, unlike Unity's EventTrigger, which handles every EventTriggerType.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);

        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);

        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
    }
}
