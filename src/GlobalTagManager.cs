/*
 * Keeps a tag list per file name and converts the whole map to bytes and back. Save and GetTags
 * store and split newline-joined tags, while GetData writes one Base64 "name;tags" line per entry,
 * which LoadData parses after clearing the map.
 */
using System.Collections.Generic;
using GILES;
using UnityEngine;

public class GlobalTagManager : pb_MonoBehaviourSingleton<GlobalTagManager>
{
	private readonly Dictionary<string, string> globalTags = new();
	
	public void Save(string fileName, List<string> tags)
	{
		var tagString = "";
		foreach (var tag in tags)
		{
			// Each tag ends with a newline, so ["a","b"] is stored as "a\nb\n" and GetTags then
			// returns a trailing empty string.
			tagString += tag + "\n";
		}
		if (globalTags.ContainsKey(fileName))
			globalTags[fileName] = tagString;
		else
			globalTags.Add(fileName, tagString);
	}
	
	public string[] GetTags(string fileName)
	{
		string [] tags = new string[0];
		if (globalTags.ContainsKey(fileName))
		{
			tags = globalTags[fileName].Split('\n');
		}
		return tags;
	}

    public byte[] GetData()
    {
        var data = "";
        foreach (var globalTag in globalTags)
        {
            // Base64 text never contains ';' or a newline, so names and tags holding those
            // characters still split correctly in LoadData.
            data += System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(globalTag.Key)) + ";" +
                    System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(globalTag.Value)) + "\n";
        }
        return System.Text.Encoding.UTF8.GetBytes(data);
    }

    public void LoadData(byte[] data)
    {
        globalTags.Clear();
        var lines = System.Text.Encoding.UTF8.GetString(data).Split('\n');
        foreach (var line in lines)
        {
            if (string.IsNullOrEmpty(line)) continue;

            var parts = line.Split(';');

            globalTags.Add(
                System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(parts[0])),
                System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String(parts[1]))
            );
        }
    }
}
