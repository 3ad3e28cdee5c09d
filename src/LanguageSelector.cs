using GILES;
using UnityEngine;

/// <summary>
/// The language the texts are shown in; the choice is kept in the player preferences.
/// </summary>
public class LanguageSelector : pb_MonoBehaviourSingleton<LanguageSelector>
{
    /// <summary>
    /// Also the column order of the translation table.
    /// </summary>
    public enum Language { Hungarian = 0, English = 1 }

    public static LanguageSelector Instance => instance;

    public Language selectedLang;

    protected override void Awake()
    {
        base.Awake();
        selectedLang = (Language)PlayerPrefs.GetInt("Language", (int)selectedLang);
    }
}
