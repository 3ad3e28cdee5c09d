/*
 * Builds an inspector panel for an OffsetHolder with four Vector3 fields: offset, rotation, left
 * offset and left rotation. Each field reads its value from the target through a getter callback.
 * It writes through a setter that copies the new value to every selected object that has an
 * OffsetHolder, notifies the selection and records a diff under a tag specific to that field.
 * Before an edit begins, an undo state built from the target is registered. While mouse button 0
 * drags an active selection handle, Update redraws the fields so they follow the handle.
 */
using UnityEngine;
using GILES;
using UnityEngine.UI;
using GILES.Serialization;

namespace GILES.Interface
{
	/// <summary>
	/// Editor for OffetHolder scripts
	/// </summary>
	public class pb_OffsetHolderEditor : pb_ComponentEditor
	{
		/// <summary>
		/// The target cast once in InitializeGUI; every getter, undo snapshot and diff call reads
		/// from it, so it must be set before any callback fires.
		/// </summary>
		private GILES.OffsetHolder _offsetHoler;

		protected override void InitializeGUI()
		{
			_offsetHoler = (GILES.OffsetHolder)target;

			pb_GUIUtility.AddVerticalLayoutGroup(this.gameObject);

			// Four separate inspectors are requested, one per field, even though all four handle
			// Vector3.
			pb_TypeInspector offsetPInspector = pb_InspectorResolver.GetInspector(typeof(Vector3));
			pb_TypeInspector offsetRInspector = pb_InspectorResolver.GetInspector(typeof(Vector3));
			pb_TypeInspector offsetPInspectorLeft = pb_InspectorResolver.GetInspector(typeof(Vector3));
			pb_TypeInspector offsetRInspectorLeft = pb_InspectorResolver.GetInspector(typeof(Vector3));

			// Each Initialize pairs a label with a getter and a setter; the getters ignore the
			// index argument they receive.
			offsetPInspector.Initialize("Offset", UpdatePosition, OnSetPosition);
			offsetRInspector.Initialize("Rotation", UpdateRotation, OnSetRotation);
			offsetPInspectorLeft.Initialize("Left Offset", UpdateleftPosition, OnSetleftPosition);
			offsetRInspectorLeft.Initialize("Left Rotation", UpdateleftRotation, OnSetleftRotation);

			// This runs as an edit starts, so the undo state is built from the holder before the
			// setter changes it.
			offsetPInspector.onValueBeginChange = delegate() {
				Undo.RegisterState(new UndoOffsetHolder(_offsetHoler), "Offset changed:" + _offsetHoler.Offset.ToString("G"));
			};

			offsetRInspector.onValueBeginChange = delegate() {
				Undo.RegisterState(new UndoOffsetHolder(_offsetHoler), "Offset changed:" + _offsetHoler.Rotation.ToString("G"));
			};

			offsetPInspectorLeft.onValueBeginChange = delegate() {
				Undo.RegisterState(new UndoOffsetHolder(_offsetHoler), "Offset changed:" + _offsetHoler.LeftOffset.ToString("G"));
			};

			offsetRInspectorLeft.onValueBeginChange = delegate() {
				Undo.RegisterState(new UndoOffsetHolder(_offsetHoler), "Offset changed:" + _offsetHoler.LeftRotation.ToString("G"));
			};

			// Parenting in creation order makes the vertical layout group stack the fields as
			// offset, rotation, left offset, left rotation.
			offsetPInspector.transform.SetParent(this.transform);
			offsetRInspector.transform.SetParent(this.transform);
			offsetPInspectorLeft.transform.SetParent(this.transform);
			offsetRInspectorLeft.transform.SetParent(this.transform);
		}

		private void Update()
		{
			// The redraw runs only when mouse button 0 is held and the shared selection handle
			// exists and reports itself in use; otherwise Update does nothing.
			if (Input.GetMouseButton(0) && pb_SelectionHandle.instance != null && pb_SelectionHandle.instance.InUse())
			{
				UpdateGUI();
			}
		}

		private object UpdatePosition(int index)
		{
			return _offsetHoler.Offset;
		}
		private object UpdateRotation(int index)
		{
			return _offsetHoler.Rotation;
		}
		private object UpdateleftPosition(int index)
		{
			return _offsetHoler.LeftOffset;
		}
		private object UpdateleftRotation(int index)
		{
			return _offsetHoler.LeftRotation;
		}


		/// <summary>
		/// Casts value to Vector3 and applies it to each selected object, skipping objects without
		/// the component; the diff then stores the target's own Offset under the tag "vector3".
		/// </summary>
		private void OnSetPosition(int index, object value)
		{
			foreach (GameObject go in pb_Selection.gameObjects)
			{
				GILES.OffsetHolder holder = go.GetComponent<GILES.OffsetHolder>();
				if (holder != null)
				{
					holder.Offset = (Vector3)value;
				}
			}
			pb_Selection.OnExternalUpdate();
			//use diff
			pb_ComponentDiff.AddDiff(target, "vector3", _offsetHoler.Offset);
		}
		/// <summary>
		/// Same pattern as OnSetPosition for Rotation, with the diff tag "rotvector3".
		/// </summary>
		private void OnSetRotation(int index, object value)
		{
			foreach (GameObject go in pb_Selection.gameObjects)
			{
				GILES.OffsetHolder holder = go.GetComponent<GILES.OffsetHolder>();
				if (holder != null)
				{
					holder.Rotation = (Vector3)value;
				}
			}
			pb_Selection.OnExternalUpdate();
			//use diff
			pb_ComponentDiff.AddDiff(target, "rotvector3", _offsetHoler.Rotation);
		}
		/// <summary>
		/// Same pattern for LeftOffset, with the diff tag "leftvector3".
		/// </summary>
		private void OnSetleftPosition(int index, object value)
		{
			foreach (GameObject go in pb_Selection.gameObjects)
			{
				GILES.OffsetHolder holder = go.GetComponent<GILES.OffsetHolder>();
				if (holder != null)
				{
					holder.LeftOffset = (Vector3)value;
				}
			}
			pb_Selection.OnExternalUpdate();
			//use diff
			pb_ComponentDiff.AddDiff(target, "leftvector3", _offsetHoler.LeftOffset);
		}
		/// <summary>
		/// Same pattern for LeftRotation, with the diff tag "leftrotvector3".
		/// </summary>
		private void OnSetleftRotation(int index, object value)
		{
			foreach (GameObject go in pb_Selection.gameObjects)
			{
				GILES.OffsetHolder holder = go.GetComponent<GILES.OffsetHolder>();
				if (holder != null)
				{
					holder.LeftRotation = (Vector3)value;
				}
			}
			pb_Selection.OnExternalUpdate();
			//use diff
			pb_ComponentDiff.AddDiff(target, "leftrotvector3", _offsetHoler.LeftRotation);
		}
	}
}
