/*
 * Switches XR rendering on or off, by hand or from frame rate. Update keeps a rolling window of
 * the last 90 per-frame FPS values; once it is full and AutoToggle is set, an average below 24
 * turns XR off and anything else turns it on.
 */
using System.Collections.Generic;
using System.Linq;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.XR;

public class ToggleVR : MonoBehaviour
{
	public bool AutoToggle = false;
	[ReadOnly]
	private float avgFPS;

	private GameObject player;

	private readonly List<float> fpsSamples = new();
	
	public void Toggle()
	{
		XRSettings.enabled = !XRSettings.enabled;
		if (player)
		{
			player.SetActive(XRSettings.enabled);
		}
		else
		{
			// The Player object is looked up on the first toggle and cached; if none is found only
			// XR is switched.
			player = GameObject.Find("Player");
			player?.SetActive(XRSettings.enabled);
		}
	}

	[Button()]
	public void DisableVR()
	{
		XRSettings.enabled = false;
	}

	[Button()]
	public void EnableVR()
	{
		XRSettings.enabled = true;
	}

	private void Update()
	{
		if (fpsSamples.Count < 90)
		{
			fpsSamples.Add(1f / Time.deltaTime);
		}
		else
		{
			fpsSamples.Add(1f / Time.deltaTime);
			fpsSamples.RemoveAt(0);
			if (AutoToggle)
			{
				if (fpsSamples.Average() < 24f)
				{
					if (XRSettings.enabled)
					{
						XRSettings.enabled = false;
					}
				}
				else if (!XRSettings.enabled)
				{
					XRSettings.enabled = true;
				}
			}
		}

		avgFPS = fpsSamples.Average();
	}
}
