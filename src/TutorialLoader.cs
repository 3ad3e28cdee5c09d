/*
 * Opens the tutorial from tutorial.json in the streaming assets folder.
 */
using UnityEngine;

public class TutorialLoader : MonoBehaviour
{
	public void LoadTutorial()
	{
		MenuLoadScene.OpenTutorial(Application.streamingAssetsPath + "/tutorial.json");
	}
}
