/*
 * Toolbar button that saves the scene as .json or .env through a modal file dialog that starts in
 * the working directory. It asks for confirmation before overwriting an existing file. The save
 * itself runs as a coroutine. For scenes with a StartAction, that action is clicked first and the
 * save waits for fast-forwarding to finish before serializing the level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

namespace GILES
{
	public class pb_SaveSceneButton : pb_ToolbarButton
	{
		public Interface.pb_FileDialog dialogPrefab;
		public StageManager stageManager;

		public override string tooltip
		{
			get { return ""; }
		}

		public void OpenSavePanel()
		{
			Interface.pb_FileDialog dlog = Instantiate<Interface.pb_FileDialog>(dialogPrefab);

			dlog.SetDirectory(Directory.GetCurrentDirectory());
			dlog.isFileBrowser = true;
			dlog.filePattern = "*.json|*.env";
			dlog.AddOnSaveListener(OnSave);

			Interface.pb_ModalWindow.SetContent(dlog.gameObject);
			Interface.pb_ModalWindow.SetTitle("BTN_SAVE_SCENE");
			Interface.pb_ModalWindow.Show();
		}

		void OnSave(string path)
		{
			Save(path);
		}

		public void Save(string path)
		{
			string fileName = pb_FileUtility.SanitizePath(path);
			// A name without either extension gets ".json", so "level" becomes "level.json".
			if (!fileName.EndsWith(".json") && !fileName.EndsWith(".env")) fileName += ".json";
			if (!pb_FileUtility.IsValidPath(fileName, ".json") && !pb_FileUtility.IsValidPath(fileName, ".env")) {
				Debug.LogWarning(fileName + " is not a valid path.");
				return;
			}

			// On overwrite, the save runs only from the Yes callback. No shows a cancellation
			// popup and writes nothing.
			if (File.Exists(fileName))
            {
				YesNoPopupManager.instance.ShowPopup("FILE_EXISTS", "FILE_OVERWRITE_CONFIRM");
				YesNoPopupManager.instance.InvokeOnYes(delegate ()
				{
					StartCoroutine(RealSave(fileName));
				});
				YesNoPopupManager.instance.InvokeOnNo(delegate ()
				{
					PopupManager.instance.ShowPopup("SAVE_CANCELED", "FILE_NOT_SAVED");
				});
			} else
            {
				StartCoroutine(RealSave(fileName));
			}
		}

		/// <summary>
		/// Coroutine so that it can wait whole frames for the hierarchy to open and for
		/// fast-forwarding to end.
		/// </summary>
		private IEnumerator RealSave(string fileName)
		{
			StartAction sa = GameObject.FindObjectOfType<StartAction>();
			if (!sa)
			{
				Debug.LogWarning("No actions found, trying to fix it.");
				//open hierarchy
				Controller.Instance.OnStageManagerToggle();
				// Waits one frame so that the toggled stage manager can create its actions before
				// searching again.
				yield return null;
			}

			sa = GameObject.FindObjectOfType<StartAction>();
			if (!sa)
			{
				Debug.LogError("No actions found, can't save!");
			}

			// If no StartAction exists and the name does not end in "env", only the error above is
			// logged and nothing is saved.
			if (sa || fileName.EndsWith("env")) //env has no StartAction so don't bother
			{
				LoadingManager.instance.SetLoading();
				LoadingManager.instance.ShowWindow();
				if (sa)
				{
					// Clicking the start action and waiting out the fast-forward puts the scene
					// into its starting state before SaveLevel serializes it.
					Controller.Instance.ClickedOn(sa.name);
					//wait for fastforward to end
					while (Controller.Instance.fastForwarding)
						yield return null;
				}

				pb_FileUtility.SaveFile(fileName, pb_Scene.SaveLevel());
				LoadingManager.instance.HideWindow(false);
				PopupManager.instance.ShowPopup("SAVED", "SAVED");
			}
		}
	}
}
