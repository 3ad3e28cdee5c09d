/*
 * Toolbar button that saves the quiz editor's fields to a .qiz file chosen in a modal file dialog
 * rooted at the streaming assets "quizes" folder. The saved file is then passed into the
 * drag-and-drop import path, and every QuizAction refreshes its dropdown so that the new quiz is
 * listed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Text;
using UnityEngine.UI;
using B83.Win32;

namespace GILES
{
	public class pb_SaveQuizButton : pb_ToolbarButton
	{
		public Interface.pb_FileDialog dialogPrefab;

		public Dropdown type;
		public InputField Q, A, B, C, D;
		public Toggle Ta, Tb, Tc, Td;
		public Text timeout;

		public override string tooltip
		{
			get { return Macro.T("BTN_SAVE_QUIZ"); }
		}

		public void OpenSavePanel()
		{
			Interface.pb_FileDialog dlog = Instantiate<Interface.pb_FileDialog>(dialogPrefab);

			dlog.SetDirectory(Path.Combine(Application.streamingAssetsPath, "quizes"));
			dlog.isFileBrowser = true;
			dlog.filePattern = "*.qiz";
			dlog.AddOnSaveListener(OnSave);

			Interface.pb_ModalWindow.SetContent(dlog.gameObject);
			Interface.pb_ModalWindow.SetTitle("BTN_SAVE_QUIZ");
			Interface.pb_ModalWindow.Show();
		}

		void OnSave(string path)
		{
			Save(path);
		}

		public void Save(string path)
		{
			LoadingManager.instance.SetLoading();
			LoadingManager.instance.ShowWindow();
			// Line format: dropdown index, four toggle states as True/False, then question, four
			// answers and timeout, each as Base64 of UTF-8. For example, type 2 with only A
			// checked begins "2\nTrue\nFalse\nFalse\nFalse\n". Base64 keeps any newlines typed
			// into the fields from splitting the lines.
			byte[] buffer = Encoding.UTF8.GetBytes(
			type.value + "\n" +
			Ta.isOn.ToString() + "\n" +
			Tb.isOn.ToString() + "\n" +
			Tc.isOn.ToString() + "\n" +
			Td.isOn.ToString() + "\n" +

			System.Convert.ToBase64String(Encoding.UTF8.GetBytes(Q.text)) + "\n" +
			System.Convert.ToBase64String(Encoding.UTF8.GetBytes(A.text)) + "\n" +
			System.Convert.ToBase64String(Encoding.UTF8.GetBytes(B.text)) + "\n" +
			System.Convert.ToBase64String(Encoding.UTF8.GetBytes(C.text)) + "\n" +
			System.Convert.ToBase64String(Encoding.UTF8.GetBytes(D.text)) + "\n" +
			System.Convert.ToBase64String(Encoding.UTF8.GetBytes(timeout.text))
			);

			// The sanitized name is used only for validation, while the bytes are written to the
			// raw path with the extension appended.
			string fileName = pb_FileUtility.SanitizePath(path);
			if (!fileName.EndsWith(".qiz")) fileName += ".qiz";
			if (!path.EndsWith(".qiz")) path += ".qiz"; //necessary for load

			if (!pb_FileUtility.IsValidPath(fileName, ".qiz"))
			{
				Debug.LogWarning(fileName + " is not a valid path.");
				// On an invalid path, the loading window opened above is closed and nothing is
				// written.
				LoadingManager.instance.HideWindow(false);
				return;
			}

			File.WriteAllBytes(path, buffer);

			// Passes the new file to the drop handler as if it had been dropped at (-1,-1), with
			// backslash separators.
			FileDragAndDrop.instance.OnFiles(new List<string> { path.Replace('/', '\\') }, new POINT { x=-1, y = -1 });
			LoadingManager.instance.HideWindow(false);
			QuizAction[] quizzes = GameObject.FindObjectsOfType<QuizAction>();
			foreach (QuizAction quiz in quizzes)
				quiz.FillDropdown();
		}
	}
}
