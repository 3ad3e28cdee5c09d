/*
 * Collects stage and quiz results in memory, keyed by name. Each report either creates a record
 * with counts of one or adds to an existing record. As a result, for each record the start or try
 * count equals successes plus failures, and the time list has one entry per report.
 */
using System.Collections.Generic;
using UnityEngine;

public class StatisticManager : MonoBehaviour
{
    /// <summary>
    /// Awake sets this to the component itself. The field belongs to the instance, not the class,
    /// so callers need a reference to the component to read it.
    /// </summary>
    public StatisticManager instance;
    void Awake()
    {
        instance = this;
    }

    private readonly Dictionary<string, StageStats> stageStats = new Dictionary<string, StageStats>();

    public class StageStats
    {
        public string stageName;

        public uint timesStarted = 0;
        public uint completed = 0;
        public uint failed = 0;

        public List<float> stageTimes = new List<float>();
    }

    private readonly Dictionary<string, QuizStat> quizStats = new Dictionary<string, QuizStat>();

    public class QuizStat
    {
        public string quizName;

        public uint allTrys = 0;
        public uint goodTrys = 0;
        public uint badTrys = 0;

        public List<float> quizTimes = new List<float>();
    }

    /// <summary>
    /// Example: FinishedStage("A", 12.5f, true) then FinishedStage("A", 8f, false) gives
    /// timesStarted 2, completed 1, failed 1 and stageTimes [12.5, 8].
    /// </summary>
    public void FinishedStage(string stage, float time, bool success)
    {
        if (stageStats.ContainsKey(stage))
        {
            stageStats[stage].stageTimes.Add(time);
            // timesStarted counts finished runs, since this method is the only place that
            // increments it.
            stageStats[stage].timesStarted++;
            if (success)
                stageStats[stage].completed++;
            else
                stageStats[stage].failed++;
        }
        else
        {
            StageStats newStage = new StageStats
            {
                stageName = stage,
                timesStarted = 1,
                completed = success == true ? (uint)1 : (uint)0,
                failed = success == true ? (uint)0 : (uint)1,
            };
            newStage.stageTimes.Add(time);
            stageStats.Add(stage, newStage);
        }
    }

    /// <summary>
    /// Quiz answers follow the same scheme: allTrys counts every answer, goodTrys and badTrys split
    /// it by success, and each answer adds one time.
    /// </summary>
    public void QuizAnswered(string quiz, float time, bool success)
    {
        if (quizStats.ContainsKey(quiz))
        {
            quizStats[quiz].allTrys++;
            if(success)
                quizStats[quiz].goodTrys++;
            else
                quizStats[quiz].badTrys++;
            quizStats[quiz].quizTimes.Add(time);
        }
        else
        {
            QuizStat newStat = new QuizStat
            {
                quizName = quiz,
                allTrys = 1,
                goodTrys = success == true ? (uint)1 : (uint)0,
                badTrys = success == true ? (uint)0 : (uint)1,
            };
            newStat.quizTimes.Add(time);
            quizStats.Add(quiz, newStat);
        }
    }
}
