using UnityEngine;

namespace GILES.Interface
{
	/// <summary>
	/// Texture row of the inspector: a picture dropped on it is put on the selected object and
	/// recorded in its ChangedTextureHolder, so the level saves it.
	/// </summary>
	public class pb_RawImageInspector : MonoBehaviour
	{
		/// <summary>
		/// Makes the row's drop cell, which shows the picture dropped on it.
		/// </summary>
		void Awake()
		{
			new GameObject("Texture", typeof(RectTransform), typeof(DragAndDropCell), typeof(OnDraggedEventTexture)).transform.SetParent(transform, false);
		}

		public void TextureChanged(string textureName)
		{
			GameObject go = pb_Selection.activeGameObject;
			if (go == null)
				return;

			ChangedTextureHolder holder = go.GetComponent<ChangedTextureHolder>();
			if (holder == null)
				holder = go.AddComponent<ChangedTextureHolder>();

			holder.textureName = textureName;
			holder.Apply();
		}
	}
}
