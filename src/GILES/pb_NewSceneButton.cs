using UnityEngine;

namespace GILES
{
	public class pb_NewSceneButton : pb_ToolbarButton
	{
		public override string tooltip
		{
			get { return ""; }
		}


		/// <summary>
		/// Empties the hash table, scene, hierarchy inspector, controller and panorama so nothing
		/// from the previous scenario remains.
		/// </summary>
		public void OpenNewScene()
		{
			pb_MonoBehaviourSingleton<HashingManager>.instance.ClearHashTable();
			pb_MonoBehaviourSingleton<pb_Scene>.instance.Clear();

			pb_MonoBehaviourSingleton<Interface.pb_Hierarchy>.instance.RebuildInspector();
			Controller.Instance.ClearAll();
			pb_MonoBehaviourSingleton<PanoramaManager>.instance.ClearImage();
		}
	}
}
