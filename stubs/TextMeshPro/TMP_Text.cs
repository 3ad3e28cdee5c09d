// Stand-in for TextMeshPro (outside package): the base of its text components; keeps the text and
// colour, nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        protected string m_text = "";

        public virtual string text
        {
            get => m_text;
            set => m_text = value;
        }
    }
}
