/*
 * Toolbar button that performs redo and keeps itself enabled only while a redo operation exists.
 * It refreshes that state on every undo or redo stack change, and it disables itself when a level
 * is loaded or cleared.
 */
using UnityEngine;

namespace GILES
{
	public class pb_RedoButton : pb_ToolbarButton
	{
		public override string tooltip
		{
			get
			{
				// Shows the pending redo operation's name after a colon, or nothing when there is
				// none.
				string op = Undo.GetCurrentRedo();
				return string.IsNullOrEmpty(op) ? "" : ": " + Undo.GetCurrentRedo();
			}
		}

		protected override void Start()
		{
			base.Start();

			// Hooks into both stacks because a new undo entry can also change what the current
			// redo is; the null check assigns the delegate directly when it has no handler yet.
			if(Undo.instance.undoStackModified != null)
				Undo.instance.undoStackModified += RedoStackModified;
			else
				Undo.instance.undoStackModified = RedoStackModified;

			if(Undo.instance.redoStackModified != null)
				Undo.instance.redoStackModified += RedoStackModified;
			else
				Undo.instance.redoStackModified = RedoStackModified;

			pb_Scene.AddOnLevelLoadedListener(delegate() { interactable = false; });
			pb_Scene.AddOnLevelClearedListener(delegate() { interactable = false; });

			// Sets the initial enabled state without waiting for the first stack change.
			RedoStackModified();
		}
		
		public void DoRedo()
		{
			Undo.PerformRedo();
		}

		void RedoStackModified()
		{
			interactable = !string.IsNullOrEmpty(Undo.GetCurrentRedo());
		}
	}
}
