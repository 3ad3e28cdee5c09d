/*
 * Toolbar button that opens, closes or slides away a panel. DoToggle and DoToggleNew flip the
 * panel's active state and bring it to the front, and ModeSelectorToggle picks an editing mode
 * from the button's name. DoShowHide animates the panel shut along the chosen axes, or back to the
 * size and position saved in Start. When the animation ends it flips the panel's "Window Title
 * Bar" child, which acts as the panel's shown or hidden flag.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;

namespace GILES.Interface
{
	public class pb_PanelToggleFixColor : pb_ToolbarButton
	{
		public GameObject panel;

		public Sprite showImage, hideImage;

		private readonly Color onColor = new Color(57f / 255f, 162f / 255f, 228f / 255f, 1f);
		private readonly Color offColor = new Color(0f / 255f, 0f / 255f, 0f / 255f, 1f);
		private Vector2 originalSize;
		private Vector3 originalPosition;
		public bool xDir = false;
		public bool yDir = false;

		private void Start()
		{
			base.Start();
			// Saved once here; showHidePanel animates back to these values when showing, so Start
			// must run before any DoShowHide.
			originalSize = panel.GetComponent<RectTransform>().sizeDelta;
			originalPosition = panel.GetComponent<RectTransform>().localPosition;
		}

		public void DoToggle()
		{
			panel.SetActive(!panel.activeInHierarchy);
			panel.transform.SetAsLastSibling();

			var cb = selectable.colors;
			cb.normalColor = panel.activeInHierarchy ? onColor : offColor;
			selectable.colors = cb;
		}

		public void DoToggleNew()
		{
			panel.SetActive(!panel.activeInHierarchy);
			panel.transform.SetAsLastSibling();
			if (selectable.GetComponent<Image>())
			{
				SetColor();
			}
		}

		public void ModeSelectorToggle()
		{
			if (selectable.name.Contains("Envir"))
			{
				pb_Selection.Clear();
				pb_Scene.instance.EditEnvironmentToggle();
			}

			if (selectable.name.Contains("Tools"))
			{
				ToolPositioner.instance.EditToolPositions();
			}
			else
			{
				pb_Selection.Clear();
			}

			SetColor();
		}

		public void DoShowHide()
		{
			StartCoroutine(showHidePanel(!panel.transform.Find("Window Title Bar").gameObject.activeInHierarchy));
			panel.transform.SetAsLastSibling();

			var cb = selectable.colors;
			// The title bar only flips after the animation ends, so this reads the state before
			// the toggle: a bar that is still visible means the panel is closing, and the button
			// gets offColor.
			cb.normalColor = panel.transform.Find("Window Title Bar").gameObject.activeInHierarchy ? offColor : onColor;
			selectable.colors = cb;
		}
		IEnumerator showHidePanel(bool show)
		{
			var time = 0f;
			var duration = .75f;
			RectTransform rt = panel.GetComponent<RectTransform>();
			Vector2 targetSize = rt.sizeDelta;
			Vector3 targetPos = rt.localPosition;
			Vector3 panelSize = GetComponentInParent<Canvas>().GetComponent<RectTransform>().localPosition;
			if (xDir)
			{
				targetSize.x = 0;
				// An anchor at 1 marks a panel docked on the right, which slides to the canvas's x
				// offset; any other panel slides to the negative of it.
				if (rt.anchorMin.x == 1)
				{
					//right side
					targetPos.x = panelSize.x;
				}
				else
				{
					//left side
					targetPos.x = -panelSize.x;
				}

			}

			if (yDir)
			{
				targetSize.y = 0;
				targetPos.y = -panelSize.y;
			}

			while (time <= duration)
			{
				time += Time.deltaTime;
				if (show)
				{
					// Each frame lerps from the current value by a growing fraction, so the move
					// eases out and lands exactly on the target once time/duration reaches 1.
					rt.sizeDelta = Vector2.Lerp(rt.sizeDelta, originalSize, time / duration);
					rt.localPosition = Vector3.Lerp(rt.localPosition, originalPosition, time / duration);
				}
				else
				{
					rt.sizeDelta = Vector2.Lerp(rt.sizeDelta, targetSize, time / duration);
					rt.localPosition = Vector3.Lerp(rt.localPosition, targetPos, time / duration);
				}
				yield return null;
			}
			if (panel.transform.Find("Window Title Bar").gameObject.activeInHierarchy)
			{
				GetComponent<Image>().sprite = showImage;
			}
			else
			{
				GetComponent<Image>().sprite = hideImage;
			}
			panel.transform.Find("Window Title Bar").gameObject.SetActive(!panel.transform.Find("Window Title Bar").gameObject.activeInHierarchy);
		}

		private void SetColor()
		{
		}
	}
}
