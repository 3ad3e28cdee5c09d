using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using NaughtyAttributes;

namespace GILES
{
	//not a ToolbarButton, must stand alone
	public class pb_ToolSelectorButton : MonoBehaviour
	{
		/// <summary>
		/// Static instance, assigned in Awake, so with several instances the last one to wake wins.
		/// </summary>
		public static pb_ToolSelectorButton instance;
		public Interface.pb_ToolDialog dialogPrefab;
		/// <summary>
		/// Raised with the GameObject the tool dialog reports when the user confirms a choice.
		/// </summary>
		public UnityEngine.Events.UnityEvent<GameObject> OnSelected = new UnityEngine.Events.UnityEvent<GameObject>();

		void Awake()
        {
			instance = this;
        }

		/// <summary>
		/// The NaughtyAttributes Button attribute lets this method be invoked from the inspector.
		/// The optional name is passed to the dialog when it fills its contents.
		/// </summary>
		[Button]
		public void SelectToolWindow(string selected = "")
		{
			Interface.pb_ToolDialog dlog = Instantiate<Interface.pb_ToolDialog>(dialogPrefab);
			dlog.UpdateDirectoryContents(selected);
			dlog.AddOnSaveListener(onSelected);

			Interface.pb_ModalWindow.SetContent(dlog.gameObject);
			Interface.pb_ModalWindow.SetTitle("SELECT_TOOL");
			Interface.pb_ModalWindow.Show();
			// The line to select is focused one frame later by LateSelect.
			StartCoroutine(LateSelect(dlog));
		}

		private IEnumerator LateSelect(Interface.pb_ToolDialog dlog)
        {
			yield return null; //let time for app to open/scroll and stuff
			// Focusing the selected line's Button puts it under keyboard or controller navigation.
			dlog.selectedLine.GetComponent<UnityEngine.UI.Button>().Select();
		}

		/// <summary>
		/// Forwards the dialog's save callback to the public OnSelected event, so listeners need no
		/// reference to the dialog instance.
		/// </summary>
		void onSelected(GameObject go)
        {
			OnSelected.Invoke(go);
        }
	}
}
