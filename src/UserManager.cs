using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GILES;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The local users with their trainings and assigned courses, kept in Users.json in the
/// application's data folder; also the shapes of the backend's user messages.
/// </summary>
public class UserManager : pb_MonoBehaviourSingleton<UserManager>
{
    public enum UserType { User, Admin }

    [Serializable]
    public struct User
    {
        public string Username;
        public UserType Access;
        public List<Training> trainings;
        public List<AddedTrainings> addedTrainings;
    }

    /// <summary>
    /// One run of a course.
    /// </summary>
    [Serializable]
    public class Training
    {
        public string Name;
        public bool Success;
        public float Time;
        public List<Quiz> Quizzes = new List<Quiz>();
        public List<VRAction> Actions = new List<VRAction>();
    }

    [Serializable]
    public struct Quiz
    {
        public string Name;
        public bool Success;
        public float Time;
    }

    /// <summary>
    /// One finished step of a run: actionName is the node's name, actionType its kind.
    /// </summary>
    [Serializable]
    public struct VRAction
    {
        public string actionName;
        public string actionType;
        public float timeSpent;
        public float recognitionTime;
        public float penaltyTime;
        public float taktTime;
        public string comment;
    }

    /// <summary>
    /// A course assigned to a trainee, with its progress.
    /// </summary>
    [Serializable]
    public struct AddedTrainings
    {
        public string TrainingName;
        public string Status;
        public DateTime ModificationDate;
    }

    [Serializable]
    public struct WSGroup
    {
        public int id;
        public string name;
    }

    [Serializable]
    public struct WSUser
    {
        public int id;
        public string email;
        public string name;
        public WSGroup group;
    }

    [Serializable]
    public struct WSLogin
    {
        public string accessToken;
        public WSUser user;
    }

    [Serializable]
    public struct WSUsers
    {
        public WSUser[] users;
    }

    /// <summary>
    /// The step results of a run as sent to the backend's statistics.
    /// </summary>
    [Serializable]
    public struct WSActions
    {
        public int courseId;
        public int userId;
        public VRAction[] savedActions;

        /// <summary>
        /// The steps as a JSON array, e.g. [{"actionName":"a1",...},{...}].
        /// </summary>
        public string ActionsToArray()
        {
            return "[" + string.Join(",", (savedActions ?? new VRAction[0]).Select(a => JsonUtility.ToJson(a))) + "]";
        }
    }

    /// <summary>
    /// Button made for each assigned course by PopulateCurseList; its label is the course name.
    /// </summary>
    public GameObject curseButtonPrefab;
    public Transform curseListParent;

    public List<User> users = new List<User>();

    private static string FilePath => Path.Combine(Application.dataPath, "Users.json");

    protected override void Awake()
    {
        base.Awake();
        if (File.Exists(FilePath))
            users = JsonConvert.DeserializeObject<List<User>>(File.ReadAllText(FilePath)) ?? new List<User>();
    }

    /// <summary>
    /// The stored user of that name, or an empty user (null Username) when there is none.
    /// </summary>
    public User GetUserByName(string username)
    {
        return users.FirstOrDefault(u => u.Username == username);
    }

    /// <summary>
    /// Replaces the stored user of the same name (adds it when new) and saves the file.
    /// </summary>
    public void UpdateUser(User user)
    {
        int index = users.FindIndex(u => u.Username == user.Username);
        if (index >= 0)
            users[index] = user;
        else
            users.Add(user);
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        File.WriteAllText(FilePath, JsonConvert.SerializeObject(users, Formatting.Indented, new StringEnumConverter()));
    }

    /// <summary>
    /// Rebuilds the course list: one button per course assigned to the user. Scenes without a
    /// list have no parent set; a template button kept under the parent stays.
    /// </summary>
    public void PopulateCurseList(User user)
    {
        if (!curseListParent)
            return;
        foreach (Transform child in curseListParent)
            if (child.gameObject != curseButtonPrefab)
                Destroy(child.gameObject);
        if (user.addedTrainings == null)
            return;
        foreach (var training in user.addedTrainings)
        {
            var button = Instantiate(curseButtonPrefab, curseListParent);
            button.SetActive(true);
            button.GetComponentInChildren<Text>().text = training.TrainingName;
        }
    }
}
