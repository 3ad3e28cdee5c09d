// Stand-in for the Unity engine: the event system keeps the selection, raycasts the UI at a screen
// point and lets its input module turn the host's Input state into pointer events each frame.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_Systems = new List<EventSystem>();

        GameObject m_CurrentSelected;
        bool m_Selecting;

        public static EventSystem current
        {
            get
            {
                s_Systems.RemoveAll(e => e == null);
                return s_Systems.Count > 0 ? s_Systems[0] : null;
            }
            set
            {
                if (s_Systems.Remove(value))
                    s_Systems.Insert(0, value);
            }
        }

        public GameObject currentSelectedGameObject => m_CurrentSelected;
        public BaseInputModule currentInputModule => GetComponent<BaseInputModule>();

        protected override void OnEnable()
        {
            base.OnEnable();
            s_Systems.Add(this);
        }

        protected override void OnDisable()
        {
            s_Systems.Remove(this);
            base.OnDisable();
        }

        protected virtual void Update()
        {
            if (current != this)
                return;
            // Unlike Unity, which ticks its modules and activates the first one that should run,
            // this takes the first input module on this object and calls only Process.
            BaseInputModule module = currentInputModule;
            if (module != null && module.isActiveAndEnabled)
                module.Process();
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_Selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_Selecting = true;
            if (selected != m_CurrentSelected)
            {
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            m_Selecting = false;
        }

        /// <summary>True when a UI raycast at the mouse position hits something.</summary>
        public bool IsPointerOverGameObject()
        {
            var hits = new List<RaycastResult>();
            // Unity asks the input module whether its last processed pointer has an entered
            // object; this stub raycasts afresh at Input.mousePosition instead.
            RaycastAll(new PointerEventData(this) { position = Input.mousePosition }, hits);
            return hits.Count > 0;
        }

        /// <summary>Raycasts every enabled raycaster; the front-most hit comes first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            BaseRaycaster.all.RemoveAll(r => r == null);
            foreach (BaseRaycaster r in BaseRaycaster.all.ToArray())
                if (r.IsActive())
                    r.Raycast(eventData, raycastResults);
            raycastResults.Sort((a, b) =>
            {
                int c = b.module.sortOrderPriority.CompareTo(a.module.sortOrderPriority);
                if (c == 0) c = b.sortingOrder.CompareTo(a.sortingOrder);
                if (c == 0) c = b.depth.CompareTo(a.depth);
                return c != 0 ? c : a.distance.CompareTo(b.distance);
            });
        }
    }
}
