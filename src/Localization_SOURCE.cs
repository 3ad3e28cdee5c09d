using System.Collections.Generic;
using System.IO;
using System.Linq;
using GILES;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The translation table, read from StreamingAssets/Localization.tsv: one key per line, then its
/// text in each language, in LanguageSelector.Language order, separated by tabs.
/// </summary>
public class Localization_SOURCE : pb_MonoBehaviourSingleton<Localization_SOURCE>
{
    public static Localization_SOURCE Instance => instance;

    private Dictionary<string, string[]> table;

    /// <summary>
    /// The key's text in the selected language; the key itself when the table has none.
    /// </summary>
    public string Translate(string key)
    {
        if (table == null)
            Load();
        int language = (int)LanguageSelector.Instance.selectedLang;
        if (key != null && table.TryGetValue(key, out var row) && language < row.Length && row[language] != "")
            return row[language];
        return key;
    }

    private void Load()
    {
        table = new Dictionary<string, string[]>();
        string path = Path.Combine(Application.streamingAssetsPath, "Localization.tsv");
        if (!File.Exists(path))
            return;
        foreach (string line in File.ReadAllLines(path))
        {
            string[] columns = line.Split('\t');
            if (columns.Length > 1)
                table[columns[0]] = columns.Skip(1).ToArray();
        }
    }

    /// <summary>
    /// Sets the text of every Localization_KEY under root, or in the whole scene when root is null.
    /// </summary>
    public void ReloadLanguage(GameObject root)
    {
        var keys = root ? root.GetComponentsInChildren<Localization_KEY>(true) : FindObjectsOfType<Localization_KEY>(true);
        foreach (var key in keys)
        {
            var text = key.GetComponent<Text>();
            if (text)
                text.text = Translate(key.KeyID);
        }
    }
}
