/*
 * Toggles a panel on and off and tints the button's normal color to show which state it is in,
 * using colors taken from the button's own color block at start.
 */
using UnityEngine;

namespace GILES.Interface
{
	public class pb_PanelToggle : pb_ToolbarButton {
		public GameObject panel;

		private Color onColor = new Color(1f, 0.68f, 55f / 255f, 1f);
		private Color offColor = new Color(0.26f, 0.26f, 0.26f, 1f);

		protected override void Start()
		{
			base.Start();
			onColor = selectable.colors.normalColor;
			offColor = selectable.colors.disabledColor;
		}

		public void DoToggle()
		{
			panel.SetActive(!panel.activeInHierarchy);

			var cb = selectable.colors;
			cb.normalColor = panel.activeInHierarchy ? onColor : offColor;
			selectable.colors = cb;
		}
	}
}
