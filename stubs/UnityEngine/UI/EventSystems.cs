// Stand-in of Unity's UnityEngine.EventSystems (event system, pointer data, raycast results, click
// handler) and of UnityEngine.UI.GraphicRaycaster.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unlike Unity, which also sends deselect and select events to the old and new objects, this
    /// stub only records the object.
    /// </summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => enabled && gameObject.activeInHierarchy;
    }

    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public class BaseEventData
    {
        readonly EventSystem m_EventSystem;
        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
        public GameObject selectedObject
        {
            get => m_EventSystem != null ? m_EventSystem.currentSelectedGameObject : null;
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public BaseRaycaster module;
        public int index;
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem s_Current;

        // The scene's event system (the first active one found when none is known yet).
        public static EventSystem current
        {
            get
            {
                if (s_Current == null) s_Current = FindObjectOfType<EventSystem>();
                return s_Current;
            }
            set => s_Current = value;
        }

        GameObject m_Selected;
        public GameObject currentSelectedGameObject => m_Selected;

        /// <summary>
        /// Unlike Unity, which also sends deselect and select events to the old and new objects,
        /// this stub only records the object.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => m_Selected = selected;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    // Answers with the control clicked this frame (set by the host's `click`) when it lies at or
    // under this raycaster's GameObject.
    public class GraphicRaycaster : BaseRaycaster
    {
        /// <summary>
        /// Unity hit-tests graphics at eventData.position; this stub ignores the position and adds
        /// at most the host's clicked object.
        /// </summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            GameObject clicked = Host.ClickedThisFrame;
            if (clicked == null || !clicked.activeInHierarchy) return;
            for (Transform t = clicked.transform; t != null; t = t.parent)
            {
                if (t == transform)
                {
                    resultAppendList.Add(new RaycastResult { gameObject = clicked, module = this, index = resultAppendList.Count });
                    return;
                }
            }
        }
    }
}
