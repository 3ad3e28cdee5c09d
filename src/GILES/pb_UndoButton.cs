namespace GILES
{
	/// <summary>
	/// Toolbar button that undoes the last change; enabled while there is one to undo.
	/// </summary>
	public class pb_UndoButton : pb_ToolbarButton
	{
		protected override void Start()
		{
			base.Start();

			// Every stack change raises both events, so one of them is enough here.
			Undo.instance.undoStackModified += UndoStackModified;

			pb_Scene.AddOnLevelLoadedListener(delegate() { interactable = false; });
			pb_Scene.AddOnLevelClearedListener(delegate() { interactable = false; });

			UndoStackModified();
		}

		public void DoUndo()
		{
			Undo.PerformUndo();
		}

		void UndoStackModified()
		{
			interactable = !string.IsNullOrEmpty(Undo.GetCurrentUndo());
		}
	}
}
