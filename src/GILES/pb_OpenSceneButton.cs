using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using Valve.VR.InteractionSystem;

namespace GILES
{
	public class pb_OpenSceneButton : pb_ToolbarButton
	{
		/// <summary>
		/// Name of the scene loaded on exit. Unity only loads it if it is in the build settings.
		/// </summary>
		public string scene;

		public override string tooltip
		{
			get { return Macro.T("BTN_EXIT"); }
		}

		public void OpenScene()
		{
			//dirty fix-> reactivation of the epilepsyFixer in the next scene
			try {
				// Find returns null when the object is absent, and the exception is swallowed so
				// leaving still goes ahead.
				GameObject.Find("EpilepsyFixer").SetActive(true);
			} catch(Exception) {

			}
			//to avoid multiple instance the destruction is done here /!\
			Destroy(Player.instance);
			Destroy(FindObjectOfType<PreventDestroy>()?.gameObject);
			Destroy(GameObject.Find("CurrentUser"));
			Destroy(GameObject.Find("SavedUser Singleton"));
			Destroy(GameObject.Find("NetworkManager"));
			Destroy(GameObject.Find("[ChaperoneInfo]"));
			Destroy(GameObject.Find("pb_AssetBundles Singleton"));
			Destroy(GameObject.Find("Player"));
			HashingManager.instance.ClearHashTable();
			SceneManager.LoadScene(scene);
		}
	}
}
