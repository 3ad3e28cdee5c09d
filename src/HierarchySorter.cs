/*
 * Moves this object to the last or first place among its siblings.
 */
using UnityEngine;

public class HierarchySorter : MonoBehaviour
{
    public void SendToTop()
    {
        transform.SetAsLastSibling();
    }

    public void SendToBottom()
    {
        transform.SetAsFirstSibling();
    }
}
