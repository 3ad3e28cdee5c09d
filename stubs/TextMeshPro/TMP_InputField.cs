// Stand-in for TextMeshPro (outside package): a text input field. The string positions index the
// text with its rich-text tags; the caret is the focus end of the selection. Nothing is drawn.
using System;
using UnityEngine;

namespace TMPro
{
    public class TMP_InputField : MonoBehaviour
    {
        [SerializeField]
        private string m_Text = "";

        public TMP_Text textComponent;

        public int selectionAnchorPosition { get; set; }

        public int selectionFocusPosition { get; set; }

        public int selectionStringAnchorPosition { get; set; }

        public int selectionStringFocusPosition { get; set; }

        /// <summary>
        /// The caret's index in the text; setting it ends the selection there.
        /// </summary>
        public int stringPosition
        {
            get => selectionStringFocusPosition;
            set => selectionStringFocusPosition = selectionStringAnchorPosition = Math.Clamp(value, 0, m_Text.Length);
        }

        /// <summary>
        /// The text component shows the same text; the string positions stay inside it.
        /// </summary>
        public string text
        {
            get => m_Text;
            set
            {
                m_Text = value ?? "";
                if (textComponent)
                {
                    textComponent.text = m_Text;
                }
                selectionStringAnchorPosition = Math.Min(selectionStringAnchorPosition, m_Text.Length);
                selectionStringFocusPosition = Math.Min(selectionStringFocusPosition, m_Text.Length);
            }
        }
    }
}
