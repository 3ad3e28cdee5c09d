using UnityEngine;
using UnityEngine.EventSystems;

namespace GILES.Interface
{
    public class ClickAction : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            // The hierarchy is looked up on every click rather than cached.
            pb_Hierarchy h = FindObjectOfType<pb_Hierarchy>();
            ReferenceSaver r = gameObject.GetComponent<ReferenceSaver>();

            h.ToggleHierarchy(gameObject, r.Reference);
            
            // On a double-click the entry toggles on both clicks, and the camera focuses on the
            // second one.
            if (eventData.clickCount == 2)
                pb_SceneCamera.Focus(r.Reference.transform.position, 0.5f);
        }
    }
}
