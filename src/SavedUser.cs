using GILES;
using UnityEngine;

/// <summary>
/// The session kept across scene loads: who is signed in, which course runs and how, and the
/// record of the current run in that user's trainings.
/// </summary>
public class SavedUser : pb_MonoBehaviourSingleton<SavedUser>
{
    public enum CourseType { Normal, Quality, Dobot }

    public UserManager.User? currentUser;
    /// <summary>
    /// The signed-in user as the backend knows it.
    /// </summary>
    public UserManager.WSUser? wsUser;
    public string levelName;
    public bool isEditor;
    public CourseType courseType { get; set; }

    private UserManager.Training currentTraining;
    private float levelStartTime;

    protected override void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Starts a new training record of the current level; its time counts from now.
    /// </summary>
    public void LevelStarted()
    {
        levelStartTime = Time.time;
        currentTraining = new UserManager.Training { Name = levelName, Success = true };
        Store();
    }

    /// <summary>
    /// Adds a finished step to the current run. A step over its takt time or with a penalty makes
    /// the run unsuccessful. Nothing is recorded while nobody is signed in.
    /// </summary>
    public void ActionCompleted(string action, float spent, float recognition, float penalty, string nodeName, string comment, float takt)
    {
        if (currentUser == null)
            return;
        if (currentTraining == null)
            LevelStarted();

        currentTraining.Actions.Add(new UserManager.VRAction
        {
            actionName = nodeName,
            actionType = action,
            timeSpent = spent,
            recognitionTime = recognition,
            penaltyTime = penalty,
            taktTime = takt,
            comment = comment
        });
        currentTraining.Time = Time.time - levelStartTime;
        if ((takt > 0 && spent > takt) || penalty > 0)
            currentTraining.Success = false;
        Store();
    }

    /// <summary>
    /// Puts the current run into the signed-in user's trainings and saves the users.
    /// </summary>
    private void Store()
    {
        if (currentUser == null)
            return;
        var user = UserManager.instance.GetUserByName(currentUser.Value.Username);
        if (user.Username == null)
            user = currentUser.Value;
        if (user.trainings == null)
            user.trainings = new System.Collections.Generic.List<UserManager.Training>();
        if (!user.trainings.Contains(currentTraining))
            user.trainings.Add(currentTraining);
        UserManager.instance.UpdateUser(user);
        currentUser = user;
    }
}
