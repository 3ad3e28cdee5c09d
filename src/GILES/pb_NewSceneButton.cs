/*
 * Toolbar button that resets the editor to an empty scene by clearing the hash table, the scene
 * contents, the hierarchy view, the controller state and the panorama image.
 */
using UnityEngine;

namespace GILES
{
	public class pb_NewSceneButton : pb_ToolbarButton
	{
		public override string tooltip
		{
			get { return ""; }
		}


		public void OpenNewScene()
		{
			HashingManager.instance.ClearHashTable();
			pb_Scene.instance.Clear();

			Interface.pb_Hierarchy.instance.RebuildInspector();
			Controller.Instance.ClearAll();
			PanoramaManager.instance.ClearImage();
		}
	}
}
