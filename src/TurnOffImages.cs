/*
 * Disables every UI Graphic found under this object when TurnOff runs; GetComponentsInChildren
 * skips inactive children by default.
 */
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

public class TurnOffImages : MonoBehaviour
{
	private void Start()
	{
	}

	[Button()]
	public void TurnOff()
	{
		Graphic[] graphics = GetComponentsInChildren<Graphic>();
		for (int i = 0; i < graphics.Length; i++)
		{
			graphics[i].enabled = false;
		}
	}
}
