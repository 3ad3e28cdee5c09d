/*
 * Builds an inspector for a Positioner. It first adds one type inspector for each serializable
 * public instance property that is neither in the shared ignore list nor marked with
 * pb_InspectorIgnoreAttribute. It then adds one for each public instance field without that
 * attribute, except InGoodPosition. Four buttons follow that call the Positioner's save and
 * restore methods. The two save buttons also call UpdateGUI afterwards so the fields show the
 * stored values. Whenever any of the generated inspectors sets a value, the gizmos on the target's
 * object that can edit its type are told the component changed.
 */
using UnityEngine;
using System;
using System.Reflection;
using GILES;
using UnityEngine.UI;
using GILES.Interface;

namespace GILES.Interface
{
	/**
	 *	Editor for Positioner scripts
	 */
	public class pb_PositionerEditor : pb_ComponentEditor
	{
		protected override void InitializeGUI()
		{
			pb_GUIUtility.AddVerticalLayoutGroup(this.gameObject);

			// Property inspectors pass the property and a null field; the field loop below does
			// the reverse.
			foreach(var p in pb_Reflection.GetSerializableProperties(target.GetType(), BindingFlags.Instance|BindingFlags.Public))
			{
				if(!pb_ComponentEditor.ignoreProperties.Contains(p.Name) && Attribute.GetCustomAttribute(p, typeof(pb_InspectorIgnoreAttribute)) == null)
				{
					var inspector = pb_InspectorResolver.AddTypeInspector(target, transform, p, null);
					inspector.onTypeInspectorSetValue = OnTypeInspectorSetValue;
				}
			}

			foreach(var f in target.GetType().GetFields(BindingFlags.Instance|BindingFlags.Public))
			{
				if(Attribute.GetCustomAttribute(f, typeof(pb_InspectorIgnoreAttribute)) == null)
				{
					// InGoodPosition is excluded by name only, so renaming that field would make
					// it appear in the panel.
					if(f.Name!="InGoodPosition"){
						var inspector = pb_InspectorResolver.AddTypeInspector(target, transform, null, f);
						inspector.onTypeInspectorSetValue = OnTypeInspectorSetValue;
					}
				}
			}

			// Each button is a background Image, a Button and a child Text label; the four blocks
			// below differ only in name, label text and listener.
			GameObject g1 = new GameObject("ClickButton");
			Image image1 = g1.AddComponent<Image>();
			Button btn1 = g1.AddComponent<Button>();

			GameObject go1 = new GameObject("LabelGO");
			Text t1 = go1.AddComponent<Text>();
			// The LayoutElement sits on the button, not the label, so its 24-unit minHeight sets
			// the row height in the parent vertical layout.
			LayoutElement le1 = g1.AddComponent<LayoutElement>();
			go1.GetComponent<RectTransform>().sizeDelta = new Vector2(170f, 14f);
			le1.minHeight = 24f;
			// A dynamic font is created for every label, so this block makes four separate fonts
			// per rebuild.
			t1.font = Font.CreateDynamicFontFromOSFont("Arial", 24);
			t1.alignment = TextAnchor.MiddleCenter;
			t1.text = "Save Start Position";
			t1.color = Color.white;
			t1.resizeTextForBestFit = true;
			t1.resizeTextMaxSize = 20;
			go1.transform.SetParent(g1.transform);

			// The sprite is taken from a scene object named SaveButton; GameObject.Find returns
			// null when none is active, and the chained GetComponent call then throws.
			image1.sprite = GameObject.Find("SaveButton").GetComponent<Image>().sprite;
			image1.type = Image.Type.Sliced;
			// The alpha of 40f/255f is about 0.16, so the button background is mostly transparent.
			image1.color = new Color(255f, 255f, 255f, 40f/255f);
			g1.transform.SetParent(this.transform);

			// The listener is bound to the Positioner found when the panel is built. Listeners run
			// in the order they were added, so the position is saved before UpdateGUI redraws the
			// fields.
			btn1.onClick.AddListener(target.GetComponent<Positioner>().SaveStartPos);
			btn1.onClick.AddListener(UpdateGUI);


			GameObject g2 = new GameObject("ClickButton2");
			Image image2 = g2.AddComponent<Image>();
			Button btn2 = g2.AddComponent<Button>();

			GameObject go2 = new GameObject("LabelGO");
			Text t2 = go2.AddComponent<Text>();
			LayoutElement le2 = g2.AddComponent<LayoutElement>();
			go2.GetComponent<RectTransform>().sizeDelta = new Vector2(170f, 14f);
			le2.minHeight = 24f;
			t2.font = Font.CreateDynamicFontFromOSFont("Arial", 24);
			t2.alignment = TextAnchor.MiddleCenter;
			t2.text = "Save Final Position";
			t2.color = Color.white;
			t2.resizeTextForBestFit = true;
			t2.resizeTextMaxSize = 20;
			go2.transform.SetParent(g2.transform);

			image2.sprite = GameObject.Find("SaveButton").GetComponent<Image>().sprite;
			image2.type = Image.Type.Sliced;
			image2.color = new Color(255f, 255f, 255f, 40f/255f);
			g2.transform.SetParent(this.transform);

			btn2.onClick.AddListener(target.GetComponent<Positioner>().SaveFinalPos);
			btn2.onClick.AddListener(UpdateGUI);


			GameObject g3 = new GameObject("ClickButton3");
			Image image3 = g3.AddComponent<Image>();
			Button btn3 = g3.AddComponent<Button>();

			GameObject go3 = new GameObject("LabelGO");
			Text t3 = go3.AddComponent<Text>();
			LayoutElement le3 = g3.AddComponent<LayoutElement>();
			go3.GetComponent<RectTransform>().sizeDelta = new Vector2(170f, 14f);
			le3.minHeight = 24f;
			t3.font = Font.CreateDynamicFontFromOSFont("Arial", 24);
			t3.alignment = TextAnchor.MiddleCenter;
			t3.text = "Restore Start Position";
			t3.color = Color.white;
			t3.resizeTextForBestFit = true;
			t3.resizeTextMaxSize = 20;
			go3.transform.SetParent(g3.transform);

			image3.sprite = GameObject.Find("SaveButton").GetComponent<Image>().sprite;
			image3.type = Image.Type.Sliced;
			image3.color = new Color(255f, 255f, 255f, 40f/255f);
			g3.transform.SetParent(this.transform);

			// Unlike the save buttons, the restore buttons add no UpdateGUI listener after the
			// Positioner call.
			btn3.onClick.AddListener(target.GetComponent<Positioner>().RestoreStartPos);


			GameObject g4 = new GameObject("ClickButton4");
			Image image4 = g4.AddComponent<Image>();
			Button btn4 = g4.AddComponent<Button>();

			GameObject go4 = new GameObject("LabelGO");
			Text t4 = go4.AddComponent<Text>();
			LayoutElement le4 = g4.AddComponent<LayoutElement>();
			go4.GetComponent<RectTransform>().sizeDelta = new Vector2(170f, 14f);
			le4.minHeight = 24f;
			t4.font = Font.CreateDynamicFontFromOSFont("Arial", 24);
			t4.alignment = TextAnchor.MiddleCenter;
			t4.text = "Restore Final Position";
			t4.color = Color.white;
			t4.resizeTextForBestFit = true;
			t4.resizeTextMaxSize = 20;
			go4.transform.SetParent(g4.transform);

			image4.sprite = GameObject.Find("SaveButton").GetComponent<Image>().sprite;
			image4.type = Image.Type.Sliced;
			image4.color = new Color(255f, 255f, 255f, 40f/255f);
			g4.transform.SetParent(this.transform);

			btn4.onClick.AddListener(target.GetComponent<Positioner>().RestoreFinalPos);
		}

		/// <summary>
		/// Fetches every pb_Gizmo on the target's object and calls OnComponentModified on those
		/// whose CanEditType accepts the target's type; if there are no gizmos, nothing happens.
		/// </summary>
		private void OnTypeInspectorSetValue()
		{
			var gizmos = target.gameObject.GetComponents<pb_Gizmo>();

			foreach (var g in gizmos)
			{
				if(g.CanEditType(target.GetType()))
					g.OnComponentModified();
			}
		}
	}
}
