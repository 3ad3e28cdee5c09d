using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the saved quiz quizName (StreamingAssets/quizes/quizName.qiz) on quizPanel; Answer
/// checks the ticked answers against the right ones, records the result in the run's training and
/// passes the flow on.
/// </summary>
[Serializable]
public class QuizAction : ActionObject
{
    public string quizName = "";
    public Dropdown drop;
    public GameObject quizPanel;
    public Text question;
    public Text[] answers = new Text[4];
    public Toggle[] answerToggles = new Toggle[4];

    bool[] correct;
    float shownAt;

    static string Folder
    {
        get { return Path.Combine(Application.streamingAssetsPath, "quizes"); }
    }

    protected void Awake()
    {
        action = GetType().Name;
    }

    public override void Start()
    {
        base.Start();
        FillDropdown();
    }

    public void OnQuizChanged(int value) { quizName = drop.options[value].text; }

    /// <summary>
    /// Lists the saved quizzes in the dropdown, with quizName selected.
    /// </summary>
    public void FillDropdown()
    {
        List<string> names = Directory.Exists(Folder)
            ? Directory.GetFiles(Folder, "*.qiz").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToList()
            : new List<string>();
        drop.ClearOptions();
        drop.AddOptions(names);
        drop.SetValueWithoutNotify(Math.Max(0, names.IndexOf(quizName)));
    }

    /// <summary>
    /// The file holds, one a line: the quiz type, the four answers' rightness (True/False), then
    /// question, answers A to D and timeout in Base64 of UTF-8.
    /// </summary>
    public override void Triggered(string id)
    {
        base.Triggered(id);
        string[] lines = File.ReadAllLines(Path.Combine(Folder, quizName + ".qiz"));
        correct = new bool[4];
        for (int i = 0; i < 4; i++)
        {
            correct[i] = bool.Parse(lines[1 + i]);
            answers[i].text = Decode(lines[6 + i]);
            answerToggles[i].isOn = false;
        }
        question.text = Decode(lines[5]);
        quizPanel.SetActive(true);
        shownAt = Time.time;
    }

    static string Decode(string line)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(line));
    }

    public void Answer()
    {
        bool success = Enumerable.Range(0, 4).All(i => answerToggles[i].isOn == correct[i]);
        UserManager.Training training = FinishAction.CurrentTraining(out UserManager.User user);
        if (training != null)
        {
            training.Quizzes.Add(new UserManager.Quiz { Name = quizName, Success = success, Time = Time.time - shownAt });
            UserManager.instance.UpdateUser(user);
        }
        quizPanel.SetActive(false);
        TriggerOutput(outPuts[0].name);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("quizName", quizName);
    }

    public QuizAction()
    {
    }

    public QuizAction(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        quizName = info.GetString("quizName");
    }
}
