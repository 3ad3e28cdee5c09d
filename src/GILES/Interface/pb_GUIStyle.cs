using System;
using UnityEngine;
using UnityEngine.UI;

namespace GILES.Interface
{
    /// <summary>
    /// A look for UI parts: the graphics' colour and the texts' font, the selectables' colour set.
    /// </summary>
    [Serializable]
    public class pb_GUIStyle
    {
        public Color color = Color.white;
        public Font font;
        public ColorBlock colors = ColorBlock.defaultColorBlock;

        public void Apply(Graphic graphic)
        {
            graphic.color = color;

            if (font != null && graphic is Text text)
                text.font = font;
        }

        public void Apply(Selectable selectable)
        {
            selectable.colors = colors;
        }
    }
}
