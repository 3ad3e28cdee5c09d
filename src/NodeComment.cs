using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The comment canvas of a node: the shown text and the field it is typed in. A finished edit
/// becomes the node's comment.
/// </summary>
public class NodeComment : MonoBehaviour
{
    public Text displayText;
    public InputField inputField;

    void Start()
    {
        inputField.onEndEdit.AddListener(text =>
        {
            displayText.text = text;
            GetComponentInParent<ActionObject>().comment = text;
        });
    }
}
