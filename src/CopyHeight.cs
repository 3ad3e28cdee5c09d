using UnityEngine;

/// <summary>
/// Each frame sets the target height to the source height plus extra; the target width stays as it
/// is.
/// </summary>
public class CopyHeight : MonoBehaviour
{
    public RectTransform from;
    public RectTransform to;

    public float extra;

    // Update is called once per frame
    void Update()
    {
        to.sizeDelta = new Vector2(to.sizeDelta.x, from.sizeDelta.y + extra);
    }
}
