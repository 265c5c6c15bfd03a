// Stand-in for the Unity engine (UnityEngine.EventSystems): EventSystem, the selection and the UI under the pointer.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Holds the selected UI object. Nothing is drawn, so the UI objects under the pointer are the
    /// ones the host or a test puts in <see cref="objectsUnderPointer"/>.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        static EventSystem()
        {
            Engine.RegisterReset(() => current = null);
        }

        public static EventSystem current { get; set; }

        /// <summary>Stand-in: the UI objects the pointer is over, nearest first.</summary>
        public readonly List<GameObject> objectsUnderPointer = new List<GameObject>();

        public GameObject currentSelectedGameObject { get; private set; }

        protected override void OnEnable()
        {
            if (current == null)
            {
                current = this;
            }
        }

        protected override void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        /// <summary>Selects the object; the one selected before, if another, is deselected.</summary>
        public void SetSelectedGameObject(GameObject selected)
        {
            GameObject previous = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            if (previous != null && previous != selected)
            {
                foreach (UnityEngine.UI.Selectable selectable in previous.GetComponents<UnityEngine.UI.Selectable>())
                {
                    selectable.OnDeselect(null);
                }
            }
        }

        public bool IsPointerOverGameObject()
        {
            foreach (GameObject target in objectsUnderPointer)
            {
                if (target != null && target.activeInHierarchy)
                {
                    return true;
                }
            }
            return false;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GameObject target in objectsUnderPointer)
            {
                if (target != null && target.activeInHierarchy)
                {
                    raycastResults.Add(new RaycastResult { gameObject = target, distance = raycastResults.Count });
                }
            }
        }
    }
}
