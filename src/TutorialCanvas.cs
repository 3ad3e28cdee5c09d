/*
 * Hides the canvas when the saved user is in editor mode; while a level name is set, Update keeps
 * the label on a fixed text. start raises OnStart.
 */
using GILES;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TutorialCanvas : MonoBehaviour
{
	public UnityEvent OnStart;

	public Text text;

	public GameObject canvas;

	private void Start()
	{
		if (pb_MonoBehaviourSingleton<SavedUser>.instance.isEditor)
		{
			canvas.SetActive(false);
		}
	}

	private void Update()
	{
		if ((pb_MonoBehaviourSingleton<SavedUser>.instance.levelName != null))
		{
			text.text = "Tutorial kezdése";
		}
	}

	public void start()
	{
		OnStart.Invoke();
	}
}
