/*
 * On a click, toggles this row's panel and selection through the scene's pb_Hierarchy using the
 * object stored in ReferenceSaver; a double click also focuses the scene camera there.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace GILES.Interface
{
    public class ClickAction : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            pb_Hierarchy hierarchy = FindObjectOfType<pb_Hierarchy>();
            ReferenceSaver saver = gameObject.GetComponent<ReferenceSaver>();

            hierarchy.ToggleHierarchy(gameObject, saver.Reference);
            
            if (eventData.clickCount == 2)
                pb_SceneCamera.Focus(saver.Reference.transform.position, 0.5f);
        }
    }
}
