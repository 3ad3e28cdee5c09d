using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class CustomExtensions
{
    /// <summary>
    /// Expects a child named childName whose second child carries the Text component that gets the
    /// value.
    /// </summary>
    internal static void SetText(this GameObject go, string childName, string value)
    {
        go.transform.Find(childName).GetChild(1).GetComponent<Text>().text = value;
    }

    /// <summary>
    /// Appends each quiz's time and success to the collector with the same name, then adds a new
    /// collector for each quiz name not yet in the list; a name repeated in the list goes to the
    /// collector its first entry added.
    /// </summary>
    internal static void AddQuizList(this List<UserStatManager.Collector> collectors, List<UserManager.Quiz> value)
    {
        if (value == null || collectors == null || value.Count == 0) return;
        int known = collectors.Count;
        // Runs before the new names are added, so a newly added quiz is never counted twice.
        foreach (var collector in collectors)
        foreach (var quiz in value)
            if (collector.Name == quiz.Name)
            {
                collector.AddTime(quiz.Time);
                collector.AddSuccess(quiz.Success);
            }

        foreach (var quiz in value)
            if (collectors.All(x => x.Name != quiz.Name))
                collectors.Add(new UserStatManager.Collector
                {
                    Name = quiz.Name, successes = new List<bool> { quiz.Success },
                    times = new List<float> { quiz.Time }
                });
            else if (collectors.FindIndex(x => x.Name == quiz.Name) is var added && added >= known)
            {
                collectors[added].AddTime(quiz.Time);
                collectors[added].AddSuccess(quiz.Success);
            }
    }
}
