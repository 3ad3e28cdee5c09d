/*
 * Edits the offset of the Shadow on the same object. SetShadowEffect parses text of the form x;y,
 * and ToggleShadow flips the offset between (1, -1) and (-1, 1).
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Shadow))]
public class UIShadowEdit : MonoBehaviour
{
    private Shadow shadow;
    void Start()
    {
        shadow = GetComponent<Shadow>();
    }
    public void SetShadowEffect(string value)
    {
        // Example: 2;-3 splits into x 2 and y -3. Text with no semicolon leaves one part, and
        // vals[1] then throws IndexOutOfRangeException.
        var vals = value.Split(';');
        shadow.effectDistance = new Vector2(vals[0].StoF(), vals[1].StoF());
    }
    public void ToggleShadow()
    {
        // Any x above 0 gives (-1, 1); an x of 0 or below gives (1, -1).
        shadow.effectDistance = shadow.effectDistance.x > 0 ? new Vector2(-1, 1) : new Vector2(1, -1);
    }
}
