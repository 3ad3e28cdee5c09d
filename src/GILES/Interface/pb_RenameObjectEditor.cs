/*
 * Builds a rename panel containing a Name string field and an Apply button in a horizontal row
 * below it. The field's placeholder shows the object's current name. Its getter returns the
 * input's own text, and OnEdited stores nothing, so typed text goes nowhere until Apply is
 * pressed. Apply then copies the text into the RenameObject's NewName and rebuilds the hierarchy
 * inspector.
 */
using UnityEngine;
using System;
using GILES;
using UnityEngine.UI;

namespace GILES.Interface
{
	/// <summary>
	/// Editor for RenameObject scripts
	/// </summary>
	public class pb_RenameObjectEditor : pb_ComponentEditor
	{
		/// <summary>
		/// The target, cast once in InitializeGUI; ApplyRename writes NewName on it.
		/// </summary>
		private GILES.RenameObject _ro;
		/// <summary>
		/// The string inspector whose input text both the getter and ApplyRename read.
		/// </summary>
		private pb_StringInspector si;
		// The Apply label's font, made once and shared by every rebuild of this editor.
		private static Font applyFont;

		protected override void InitializeGUI()
		{
			_ro = (GILES.RenameObject)target;

			pb_GUIUtility.AddVerticalLayoutGroup(this.gameObject);

			pb_TypeInspector f_name = pb_InspectorResolver.GetInspector(typeof(string));
			// The cast assumes the resolver returns a pb_StringInspector for string; any other
			// type would throw InvalidCastException.
			si = (pb_StringInspector)f_name;
			f_name.Initialize("Name", OnUpdateValue, OnEdited);
			InputField inpField = f_name.transform.GetComponentInChildren<InputField>();
			inpField.gameObject.GetComponent<LayoutElement>().minWidth = 130f;
			// The current object name is shown as placeholder text rather than as the input's
			// value, so the field starts empty.
			inpField.placeholder.GetComponent<Text>().text = _ro.name;

			f_name.transform.SetParent(this.transform);

			//horizontal box for apply button
			GameObject hor = new GameObject ("HorizontalParent");
			hor.AddComponent<HorizontalLayoutGroup> ();
			// A minHeight of 32 reserves a row for the button inside the parent vertical layout.
			hor.AddComponent<LayoutElement> ().minHeight = 32f;
			hor.transform.SetParent (this.transform);

			//apply button
			GameObject g1 = new GameObject("ClickButton");
			Image image1 = g1.AddComponent<Image>();
			Button btn1 = g1.AddComponent<Button>();

			GameObject go1 = new GameObject("LabelGO");
			Text t1 = go1.AddComponent<Text>();
			go1.GetComponent<RectTransform>().sizeDelta = new Vector2(65f, 14f);
			// A UnityEngine.Object counts as false when it is null or destroyed, so the font is
			// created on first use and made again only if the cached one was destroyed.
			t1.font = applyFont ? applyFont : (applyFont = Font.CreateDynamicFontFromOSFont("Arial", 24));
			t1.alignment = TextAnchor.MiddleCenter;
			t1.text = "Apply";
			t1.color = Color.white;
			t1.resizeTextForBestFit = true;
			t1.resizeTextMaxSize = 20;
			go1.transform.SetParent(g1.transform);

			// The sprite is looked up as a child named SaveButton under a scene object named
			// DoNOTDelete; if either is missing, the chain throws.
			image1.sprite = GameObject.Find("DoNOTDelete").transform.Find("SaveButton").GetComponent<Image>().sprite;
			image1.type = Image.Type.Sliced;
			image1.color = new Color(255f, 255f, 255f, 40f/255f);
			image1.pixelsPerUnitMultiplier = 2f;
			g1.transform.SetParent(hor.transform);

			btn1.onClick.AddListener(ApplyRename);
		}

		/// <summary>
		/// Returning the input's own text means a redraw shows whatever was typed instead of
		/// resetting the field.
		/// </summary>
		private object OnUpdateValue(int index)
		{
			return si.input.text;
		}

		private void OnEdited(int index, object value)
		{
		}

		/// <summary>
		/// Copies the typed text into NewName and then rebuilds the hierarchy inspector, which also
		/// recreates this editor.
		/// </summary>
		private void ApplyRename()
		{
			_ro.NewName = si.input.text;
			pb_Hierarchy.instance.RebuildInspector ();

		}
	}
}
