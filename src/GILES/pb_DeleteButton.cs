/*
 * Toolbar button that deletes the current selection, from a click or from releasing the Delete key
 * while the pointer is not over UI. It records an undoable delete together with the selection
 * state before clearing the selection, and stays disabled while nothing is selected.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace GILES
{
	public class pb_DeleteButton : pb_ToolbarButton 
	{
		protected override void Start()
		{
			base.Start();

			pb_Selection.AddOnSelectionChangeListener(OnSelectionChanged);
			// The selection argument is ignored, so passing null just sets the initial enabled
			// state from the current selection.
			OnSelectionChanged(null);
		}

		void Update()
		{
			if(Input.GetKeyUp(KeyCode.Delete) && !EventSystem.current.IsPointerOverGameObject())
			{
				DoDelete();
			}
		}

		public override string tooltip
		{
			get { return ""; }
		}

		public void DoDelete()
		{
			// Both undo records are made before the selection is cleared, so an undo restores the
			// deleted objects and reselects them.
			Undo.RegisterStates(new IUndo[] { new UndoDelete(pb_Selection.gameObjects), new UndoSelection() }, "");
			pb_Selection.Clear();
		}

		void OnSelectionChanged(System.Collections.Generic.IEnumerable<GameObject> selection)
		{
			interactable = pb_Selection.activeGameObject != null;
		}
	}
}
