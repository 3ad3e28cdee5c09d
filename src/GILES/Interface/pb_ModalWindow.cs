using UnityEngine.UI;
using UnityEngine;

namespace GILES.Interface
{
	/// <summary>
	/// Responsible for bringing up a model window.
	/// <para>
	/// The intent of this class is to allow setting a
	/// modal window's content to any arbitrary prefab.
	/// </para>
	/// <para>
	/// Derives from pb_MonoBehaviourSingleton, access
	/// the singleton with pb_ModalWindow.instance
	/// </para>
	/// </summary>
	public class pb_ModalWindow : pb_MonoBehaviourSingleton<pb_ModalWindow>
	{
		/// <summary>
		/// Parent whose children SetContent replaces; the window's own children are what Show and
		/// Hide toggle.
		/// </summary>
		public GameObject contents;
		public Text windowTitle;

		/// <summary>
		/// Set the title of the modal window
		/// </summary>
		/// <param name="title"></param>
		public static void SetTitle(string title)
		{
			instance.windowTitle.text = Macro.T(title);
		}

		/// <summary>
		/// Shows a modal window, does not set the content.
		/// </summary>
		public static void Show()
		{
			// Activates every direct child, so all parts of the window appear together.
			foreach(Transform t in instance.transform)
				t.gameObject.SetActive(true);

			// Unity UI draws later siblings on top, so this keeps the window above other panels.
			instance.transform.SetAsLastSibling();
		}

		/// <summary>
		/// Checks whether or not a modal window is visible.
		/// </summary>
		/// <returns>True if visible, false if not.</returns>
		public static bool IsVisible()
		{
			// Visible if any direct child is active, even when the others are hidden.
			foreach(Transform t in instance.transform)
				if(t.gameObject.activeSelf)
					return true;
			return false;
		}

		/// <summary>
		/// Hides the modal window.
		/// </summary>
		public static void Hide()
		{
			foreach(Transform t in instance.transform)
				t.gameObject.SetActive(false);
		}

		/// <summary>
		/// <para>
		/// Sets the content of the modal window to your prefab.  Any other
		/// child objects in the contents folder will be destroyed.
		/// </para>
		/// <para>
		/// Window will auto-resize to fit content.
		/// </para>
		/// </summary>
		/// <param name="prefab"></param>
		public static void SetContent(GameObject prefab)
		{
			// Clears any previous content so only one content object stays under contents.
			foreach(Transform t in instance.contents.transform)
				pb_ObjectUtility.Destroy<GameObject>(t.gameObject);

			// The passed object itself is reparented, not copied; passing false keeps its local
			// layout.
			prefab.transform.SetParent(instance.contents.transform, false);
		}
	}
}
