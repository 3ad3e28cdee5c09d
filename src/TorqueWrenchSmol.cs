/*
 * Wrench variant that puts itself in its own static instance on Start.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(ThrowableCanDisable))]
public class TorqueWrenchSmol : TorqueWrench
{
	public static new TorqueWrenchSmol instance;

	private void Start()
	{
		instance = this;
		audio = GetComponent<AudioSource>();
	}
}
