/*
 * Digital wrench variant with its own static instance and a Text display; SetTorque writes the
 * given whole number to it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(ThrowableCanDisable))]
public class TorqueWrenchDigital : TorqueWrench
{
	public static new TorqueWrenchDigital instance;
	public Transform lookat;
	public Text displayText;

	private void Start()
	{
		instance = this;
		audio = GetComponent<AudioSource>();
	}

	public void SetTorque(int Nm)
	{
		displayText.text = Nm.ToString();
	}
}
