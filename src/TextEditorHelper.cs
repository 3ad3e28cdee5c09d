/*
 * A rich-text toolbar for a TMP input field. Each of the three button handlers toggles <b>, <i> or
 * <u> tags around the current selection by editing inField.text as a plain string. Each toggle
 * first widens the selection to take in a tag sitting just outside it. It then strips the tags,
 * removes one of an unmatched pair, or inserts a new pair, and finally zeroes every selection
 * index. The two colour setters copy colour picker values to the field and its swatch images.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TextEditorHelper : MonoBehaviour
{
    public TMP_InputField inField;
    public Image TextColor;
    public Image TextColorBGHelper;
    public Image BackgroundColor;
    public ColorPicker colorPicker;
    public ColorPicker colorPickerBG;
    void Start()
    {
    }

    /// <summary>
    /// Works on string indices rather than visible characters, so existing markup counts toward
    /// positions. start and end are the ordered selection bounds, and the offsets 3 and 4 are the
    /// lengths of &lt;b&gt; and &lt;/b&gt;.
    /// </summary>
    public void BUTTON_Bold()
    {
        int anchor = inField.selectionStringAnchorPosition;
        int caret = inField.stringPosition;
        int start = anchor < caret ? anchor : caret;
        int end = anchor > caret ? anchor : caret;
        if (start == end) return;
        string valueCut = inField.text;
        string whole = inField.text;
        // Remove(end) throws when the selection runs to the last character, so the fallback takes
        // everything from start to the end of the text.
        try { valueCut = whole.Remove(end).Remove(0, start); }//substring
        catch (ArgumentOutOfRangeException) { valueCut = whole.Remove(0, start); }

        bool textTagStartsWith = valueCut.Contains("<b>");
        bool textTagEndsWith = valueCut.Contains("</b>");
        if (!textTagStartsWith)
        {
            try
            {
                // Takes 3 extra characters before the selection to catch an opening tag just
                // outside it. If start is below 3, or the selection reaches the end of the text,
                // the call throws and the flag stays false.
                textTagStartsWith = whole.Remove(end).Remove(0, start - 3).Contains("<b>");
                if (textTagStartsWith)
                {
                    start -= 3;
                }
            }
            catch (Exception)
            {
            }
        }
        if (!textTagEndsWith)
        {
            try
            {
                // Takes 4 extra characters past the selection, counted from the possibly widened
                // start, to catch a closing tag. The call throws, and the flag stays false, unless
                // end + 4 lies inside the text.
                textTagEndsWith = whole.Remove(end + 4).Remove(0, start).Contains("</b>");
                if (textTagEndsWith)
                {
                    end += 4;
                }
            }
            catch (Exception)
            {
            }
        }
        // The cut is taken again so that it covers any tags the two checks added.
        try { valueCut = whole.Remove(end).Remove(0, start); }//substring
        catch (ArgumentOutOfRangeException) { valueCut = whole.Remove(0, start); }

        // Example: in a<b>xy</b>c, selecting xy (indices 4 to 6) widens to 1 to 10. The cut
        // <b>xy</b> has its opener first, so both tags go and the text becomes axyc. If both tags
        // are present but the closer comes first, no branch below runs and only the selection is
        // reset.
        if (textTagStartsWith && textTagEndsWith && valueCut.IndexOf("<b>") < valueCut.IndexOf("</b>")) //---BORDER<b><b>TIGHT</b></b>BORDER---
        {
            valueCut = valueCut.Replace("<b>", "").Replace("</b>", "");//Remove
            inField.text = whole.Remove(start) + valueCut + whole.Remove(0, end);
        }
        if (textTagStartsWith && !textTagEndsWith)
        {
            // Only an opener is in range. It is dropped from the cut, and the first closer after
            // the selection, if there is one, is removed. The text that tag covered therefore
            // loses bold up to that closer.
            int closer = whole.Remove(0, end).IndexOf("</b>");
            inField.text = whole.Remove(start)//BORDER
                + (valueCut.Replace("<b>", "")) + (closer < 0 ? whole.Remove(0, end) : whole.Remove(0, end).Remove(closer, 4)); //EXCESS BORDER
        }
        if (textTagEndsWith && !textTagStartsWith)//BORDER</b>---TIGHT---<b>BORDER
        {
            // Only a closer is in range. It is dropped from the cut, and the last opener found
            // before end is removed from the prefix.
            int opener = whole.Substring(0, end).LastIndexOf("<b>");
            inField.text = (opener < 0 ? whole.Remove(start) : whole.Remove(start).Remove(opener, 3))
                + (valueCut.Replace("</b>", "")) + whole.Remove(0, end);
        }
        if (!textTagEndsWith && !textTagStartsWith)
        {
            // The closer is inserted first so that inserting the opener afterward does not shift
            // the end index.
            inField.text = inField.text.Insert(end, "</b>").Insert(start, "<b>");
        }
        // Zeroing all four indices collapses the selection to the start of the text.
        inField.selectionStringFocusPosition = 0;
        inField.selectionAnchorPosition = 0;
        inField.selectionFocusPosition = 0;
        inField.selectionStringAnchorPosition = 0;
    }
    /// <summary>
    /// Follows the same steps as BUTTON_Bold with &lt;i&gt; and &lt;/i&gt;, whose lengths also
    /// match the 3 and 4 offsets.
    /// </summary>
    public void BUTTON_Italic()
    {
        int anchor = inField.selectionStringAnchorPosition;
        int caret = inField.stringPosition;
        int start = anchor < caret ? anchor : caret;
        int end = anchor > caret ? anchor : caret;
        if (start == end) return;
        string valueCut = inField.text;
        string whole = inField.text;
        try { valueCut = whole.Remove(end).Remove(0, start); }//substring
        catch (ArgumentOutOfRangeException) { valueCut = whole.Remove(0, start); }

        bool textTagStartsWith = valueCut.Contains("<i>");
        bool textTagEndsWith = valueCut.Contains("</i>");
        if (!textTagStartsWith)
        {
            try
            {
                textTagStartsWith = whole.Remove(end).Remove(0, start - 3).Contains("<i>");
                if (textTagStartsWith)
                {
                    start -= 3;
                }
            }
            catch (Exception)
            {
            }
        }
        if (!textTagEndsWith)
        {
            try
            {
                textTagEndsWith = whole.Remove(end + 4).Remove(0, start).Contains("</i>");
                if (textTagEndsWith)
                {
                    end += 4;
                }
            }
            catch (Exception)
            {
            }
        }
        try { valueCut = whole.Remove(end).Remove(0, start); }//substring
        catch (ArgumentOutOfRangeException) { valueCut = whole.Remove(0, start); }

        if (textTagStartsWith && textTagEndsWith && valueCut.IndexOf("<i>") < valueCut.IndexOf("</i>")) //---BORDER<i><i>TIGHT</i></i>BORDER---
        {
            valueCut = valueCut.Replace("<i>", "").Replace("</i>", "");//Remove
            inField.text = whole.Remove(start) + valueCut + whole.Remove(0, end);
        }
        if (textTagStartsWith && !textTagEndsWith)
        {
            int closer = whole.Remove(0, end).IndexOf("</i>");
            inField.text = whole.Remove(start)//BORDER
                + (valueCut.Replace("<i>", "")) + (closer < 0 ? whole.Remove(0, end) : whole.Remove(0, end).Remove(closer, 4)); //EXCESS BORDER
        }
        if (textTagEndsWith && !textTagStartsWith)//BORDER</i>---TIGHT---<i>BORDER
        {
            int opener = whole.Substring(0, end).LastIndexOf("<i>");
            inField.text = (opener < 0 ? whole.Remove(start) : whole.Remove(start).Remove(opener, 3))
                + (valueCut.Replace("</i>", "")) + whole.Remove(0, end);
        }
        if (!textTagEndsWith && !textTagStartsWith)
        {
            inField.text = inField.text.Insert(end, "</i>").Insert(start, "<i>");
        }
        inField.selectionStringFocusPosition = 0;
        inField.selectionAnchorPosition = 0;
        inField.selectionFocusPosition = 0;
        inField.selectionStringAnchorPosition = 0;
    }
    /// <summary>
    /// Follows the same steps as BUTTON_Bold with &lt;u&gt; and &lt;/u&gt;, whose lengths also
    /// match the 3 and 4 offsets.
    /// </summary>
    public void BUTTON_Underline()
    {
        int anchor = inField.selectionStringAnchorPosition;
        int caret = inField.stringPosition;
        int start = anchor < caret ? anchor : caret;
        int end = anchor > caret ? anchor : caret;
        if (start == end) return;
        string valueCut = inField.text;
        string whole = inField.text;
        try { valueCut = whole.Remove(end).Remove(0, start); }//substring
        catch (ArgumentOutOfRangeException) { valueCut = whole.Remove(0, start); }

        bool textTagStartsWith = valueCut.Contains("<u>");
        bool textTagEndsWith = valueCut.Contains("</u>");
        if (!textTagStartsWith)
        {
            try
            {
                textTagStartsWith = whole.Remove(end).Remove(0, start - 3).Contains("<u>");
                if (textTagStartsWith)
                {
                    start -= 3;
                }
            }
            catch (Exception)
            {
            }
        }
        if (!textTagEndsWith)
        {
            try
            {
                textTagEndsWith = whole.Remove(end + 4).Remove(0, start).Contains("</u>");
                if (textTagEndsWith)
                {
                    end += 4;
                }
            }
            catch (Exception)
            {
            }
        }
        try { valueCut = whole.Remove(end).Remove(0, start); }//substring
        catch (ArgumentOutOfRangeException) { valueCut = whole.Remove(0, start); }
        if (textTagStartsWith && textTagEndsWith && valueCut.IndexOf("<u>") < valueCut.IndexOf("</u>")) //---BORDER<u><u>TIGHT</u></u>BORDER---
        {
            valueCut = valueCut.Replace("<u>", "").Replace("</u>", "");//Remove
            inField.text = whole.Remove(start) + valueCut + whole.Remove(0, end);
        }
        if (textTagStartsWith && !textTagEndsWith)
        {
            int closer = whole.Remove(0, end).IndexOf("</u>");
            inField.text = whole.Remove(start)//BORDER
                + (valueCut.Replace("<u>", "")) + (closer < 0 ? whole.Remove(0, end) : whole.Remove(0, end).Remove(closer, 4)); //EXCESS BORDER
        }
        if (textTagEndsWith && !textTagStartsWith)//BORDER</u>---TIGHT---<u>BORDER
        {
            int opener = whole.Substring(0, end).LastIndexOf("<u>");
            inField.text = (opener < 0 ? whole.Remove(start) : whole.Remove(start).Remove(opener, 3))
                + (valueCut.Replace("</u>", "")) + whole.Remove(0, end);
        }
        if (!textTagEndsWith && !textTagStartsWith)
        {
            inField.text = inField.text.Insert(end, "</u>").Insert(start, "<u>");
        }
        inField.selectionStringFocusPosition = 0;
        inField.selectionAnchorPosition = 0;
        inField.selectionFocusPosition = 0;
        inField.selectionStringAnchorPosition = 0;
    }

    public void SetTextColor()
    {
        // The picker colour goes to the field's rendered text and to both text-colour swatch
        // images.
        inField.textComponent.color = colorPicker.CurrentColor;
        TextColor.color = colorPicker.CurrentColor;
        TextColorBGHelper.color = colorPicker.CurrentColor;
    }
    public void SetBGColor()
    {
        // Image here is UnityEngine.UI.Image, read from the input field's own game object.
        inField.gameObject.GetComponent<Image>().color = colorPickerBG.CurrentColor;
        BackgroundColor.color = colorPickerBG.CurrentColor;
    }
}
