using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace GILES.Interface
{
	/// <summary>
	/// The inspector: on each selection change it empties its panel and builds there an editor for
	/// each component of the selected object that has one.
	/// </summary>
	public class pb_Inspector : MonoBehaviour
	{
		/// <summary>
		/// The component each editor is for, as the editor casts its target (the texture row puts
		/// pictures on the object's renderers).
		/// </summary>
		static readonly Dictionary<Type, Type> editors = new Dictionary<Type, Type>
		{
			{ typeof(RenameObject), typeof(pb_RenameObjectEditor) },
			{ typeof(VideoPlayer), typeof(pb_VideoPlayerEditor) },
			{ typeof(Positioner), typeof(pb_PositionerEditor) },
			{ typeof(OffsetHolder), typeof(pb_OffsetHolderEditor) },
			{ typeof(VisualOffset), typeof(pb_VisualOffsetEditor) },
			{ typeof(Renderer), typeof(pb_RawImageInspector) },
		};

		public GameObject panel;

		void Start()
		{
			pb_Selection.AddOnSelectionChangeListener(OnSelectionChange);
		}

		void OnSelectionChange(IEnumerable<GameObject> selection)
		{
			foreach (Transform child in panel.transform)
				pb_ObjectUtility.Destroy(child.gameObject);

			if (pb_Selection.activeGameObject == null)
				return;

			foreach (Component component in pb_Selection.activeGameObject.GetComponents<Component>())
				foreach (KeyValuePair<Type, Type> editor in editors)
					if (editor.Key.IsInstanceOfType(component))
					{
						GameObject go = pb_ObjectUtility.AddChild(panel);
						go.name = editor.Value.Name;
						(go.AddComponent(editor.Value) as pb_ComponentEditor)?.SetComponent(component);
					}
		}
	}
}
