/*
 * Builds statistics from the trainings stored on users, and either lays them out as UI panels or
 * returns them as lists of times. ShowStats and GetStats both group training records by name into
 * Trainings entries. Each repeat of a name adds its time and success to that entry, and its
 * quizzes are merged by quiz name through AddQuizList. ShowStats then builds one panel for the
 * requested training name, with quiz rows under it, and keeps the panels so the next call can
 * remove them. ClearUserStats acts on the username that the latest ShowStats call stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GILES;
using UnityEngine;

public class UserStatManager : pb_MonoBehaviourSingleton<UserStatManager>
{
    public GameObject TrainingPrefab;

    public GameObject QuizPrefab;

    /// <summary>
    /// Shown in place of panels when the user has no trainings; ShowStats hides it otherwise.
    /// </summary>
    public GameObject empty;
    public GameObject statusWindow;

    public Transform contentParent;

    /// <summary>
    /// Set in Start, so it stays null until this component has started.
    /// </summary>
    public static new UserStatManager Instance { get; private set; }

    /// <summary>
    /// Panels created by ShowStats; each call destroys them before building new ones, so panels
    /// never pile up across calls.
    /// </summary>
    private readonly List<GameObject> spawnedObjects = new List<GameObject>();

    internal float bestTime, averageTime;
    internal List<float> RecognitionList = new List<float>();
    internal List<float> TimeSpendList = new List<float>();
    internal List<float> PenaltyList = new List<float>();

    public void Start()
    {
        Instance = this;
    }

    /// <summary>
    /// Deletes every training of the user last passed to ShowStats, saves that user through
    /// UpdateUser and closes the window.
    /// </summary>
    public void ClearUserStats()
    {
        var user = UserManager.instance.GetUserByName(selectedUsername);
        user.trainings?.Clear();
        user.trainings = null;
        UserManager.instance.UpdateUser(user);
        statusWindow.SetActive(false);
    }

    private string selectedUsername = "";

    public void ShowStats(UserManager.User user, string trainingName)
    {
        selectedUsername = user.Username;
        List<Trainings> trainingList;
        // A null or empty training list still opens the window, shows the empty placeholder and
        // removes old panels.
        if (user.trainings == null || user.trainings.Count == 0)
        {
            statusWindow.SetActive(true);
            empty.SetActive(true);
            foreach (var go in spawnedObjects) Destroy(go);
            spawnedObjects.Clear();
            return;
        }

        statusWindow.SetActive(true);
        empty.SetActive(false);
        foreach (var go in spawnedObjects) Destroy(go);
        spawnedObjects.Clear();
        trainingList = new List<Trainings>();
        // Groups by name, so two records named A and one named B give two entries, with A holding
        // two times and two successes.
        foreach (var training in user.trainings)
        {
            var item = trainingList.FirstOrDefault(x => x.Name == training.Name);
            if (item != null)
            {
                item.successes.Add(training.Success);
                item.times.Add(training.Time);
                
                item.quizzes.AddQuizList(training.Quizzes);
            }
            else
            {
                trainingList.Add(new Trainings
                    {
                        Name = training.Name,
                        successes = new List<bool> { training.Success },
                        times = new List<float> { training.Time },
                        quizzes = Collector.ConvertQuiz(training.Quizzes)
                    }
                );
            }
        }

        foreach (var training in trainingList)
        {
            // Only the entry whose name matches trainingName gets a panel; no match leaves the
            // window open with no panels.
            if (training.Name == trainingName)
            {
                var go = Instantiate(TrainingPrefab, contentParent);
                spawnedObjects.Add(go);
                go.SetActive(true);

                go.SetText("Name", training.Name);
                var times = training.times.Where(x => x != 0f);
                // Zero times are skipped for best and average; if every time is zero, 3599.999 s
                // is used instead, which formats as 59:59.999.
                if (!times.Any()) times = new List<float> { 3599.999f};
                go.SetText("BestTime", TimeSpan.FromSeconds(times.Min()).ToString(@"mm\:ss\.fff"));
                go.SetText("AverageTime", TimeSpan.FromSeconds(times.Average()).ToString(@"mm\:ss\.fff"));
                // LastTime takes the raw last entry, zero included; the list is never empty
                // because each entry starts with one time.
                go.SetText("LastTime", TimeSpan.FromSeconds(training.times.Last()).ToString(@"mm\:ss\.fff"));
                // Fraction of true successes, for example 2 of 3 gives 0.6667, formatted as a
                // percentage.
                go.SetText("SuccessRate",
                    (training.successes.Count(x => x) / (float)training.successes.Count).ToString("P"));

                // The quiz container is destroyed when the training has no quizzes; otherwise one
                // row is added per quiz name.
                var parent = go.transform.Find("Quizzes");
                if (training.quizzes.Count == 0)
                {
                    Destroy(parent.gameObject);
                }
                else
                {
                    foreach (var quiz in training.quizzes)
                    {
                        var goq = Instantiate(QuizPrefab, parent);
                        goq.SetActive(true);
                        goq.SetText("Name", quiz.Name);
                        goq.SetText("BestTime", TimeSpan.FromSeconds(quiz.times.Min()).ToString(@"mm\:ss\.fff"));
                        goq.SetText("SuccessRate",
                            (quiz.successes.Count(x => x) / (float)quiz.successes.Count).ToString("P"));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Holds the times and successes gathered under one name, in the order they were added.
    /// </summary>
    internal class Collector
    {
        public string Name;
        public List<float> times = new List<float>();
        public List<bool> successes = new List<bool>();

        public void AddTime(float time)
        {
            times.Add(time);
        }

        public void AddSuccess(bool value)
        {
            successes.Add(value);
        }

        /// <summary>
        /// Starts a collector per quiz name; a null or empty list gives an empty result, never null.
        /// </summary>
        public static List<Collector> ConvertQuiz(List<UserManager.Quiz> quizzes)
        {
            var newList = new List<Collector>();
            if (quizzes == null || quizzes.Count == 0) return newList;
            newList.AddQuizList(quizzes);
            return newList;
        }
    }

    /// <summary>
    /// A training's collected results plus one Collector per quiz name seen across its records.
    /// </summary>
    private class Trainings : Collector
    {
        public List<Collector> quizzes = new List<Collector>();
    }

    /// <summary>
    /// Returns the non-zero times of the current level for the given user and for all users
    /// together; the other three outputs are always new empty lists.
    /// </summary>
    public void GetStats(UserManager.User user, out IEnumerable<float> notzerotimes,
        out IEnumerable<float> notzerotimesAll, out List<float> recognitionList, out List<float> timeSpendList,
        out List<float> penaltyList)
    {
        notzerotimes = new List<float>();
        notzerotimesAll = new List<float>();
        recognitionList = new List<float>();
        timeSpendList = new List<float>();
        penaltyList = new List<float>();

        var trainingList = new List<Trainings>();
        // With no trainings for this user, every output stays an empty list.
        if (user.trainings == null || user.trainings.Count == 0) return;
        var authUser = UserManager.instance.GetUserByName(SavedUser.instance.currentUser.Value.Username);
        // Reads the signed-in user's last training; null when that user has none.
        var lastAuthUserTraining = authUser.trainings?.LastOrDefault();

        // Only records named like SavedUser's levelName are kept, so trainingList ends up with at
        // most one entry.
        foreach (var training in user.trainings)
            if (training.Name == SavedUser.instance.levelName)
            {
                var item = trainingList.FirstOrDefault(x => x.Name == training.Name);
                if (item != null)
                {
                    item.successes.Add(training.Success);
                    item.times.Add(training.Time);
                    item.quizzes.AddQuizList(training.Quizzes);
                 }
                else
                {
                    trainingList.Add(new Trainings
                        {
                            Name = training.Name,
                            successes = new List<bool> { training.Success },
                            times = new List<float> { training.Time },
                            quizzes = Collector.ConvertQuiz(training.Quizzes)
                        }
                    );
                }
            }

        foreach (var training in trainingList)
        {
            // A deferred LINQ query over that entry's times; when no record matched, it stays an
            // empty list.
            notzerotimes = training.times.Where(x => x != 0f);
            if (!notzerotimes.Any()) notzerotimes = new List<float> { 3599.999f };
        }

        var trainingListAll = new List<Trainings>();
        // Same grouping over every user's records for the level, skipping users whose training
        // list is null.
        foreach (var anyuser in UserManager.instance.users)
            if (anyuser.trainings != null)
                foreach (var userTraining in anyuser.trainings)
                    if (userTraining.Name == SavedUser.instance.levelName)
                    {
                        var item = trainingListAll.FirstOrDefault(x => x.Name == userTraining.Name);
                        if (item != null)
                        {
                            item.successes.Add(userTraining.Success);
                            item.times.Add(userTraining.Time);
                            item.quizzes.AddQuizList(userTraining.Quizzes);
                        }
                        else
                        {
                            trainingListAll.Add(new Trainings
                                {
                                    Name = userTraining.Name,
                                    successes = new List<bool> { userTraining.Success },
                                    times = new List<float> { userTraining.Time }
                                }
                            );
                        }
                    }

        // Gets the same all-zero placeholder as the per-user result.
        foreach (var userTraining in trainingListAll)
        {
            notzerotimesAll = userTraining.times.Where(x => x != 0f);
            if (!notzerotimesAll.Any()) notzerotimesAll = new List<float> { 3599.999f };
        }
    }
}
