/*
 * Turns an LED green when triggered, taking the LED from the dropdown's selected index, which is
 * saved and restored through ISerializable.
 */
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class LedAction : ActionObject, System.Runtime.Serialization.ISerializable
{
	internal int ledIndex;
	public UnityEngine.UI.Dropdown drop;

	public void OnSelectionChanged(int value)
	{
		this.ledIndex = value;
	}

	public override void Triggered(string id)
	{
		base.Triggered(id);
		// Dropdown index 1 maps to LED 0; index 0 yields -1.
		int ledNumber = this.ledIndex - 1;
		GILES.pb_MonoBehaviourSingleton<TorvonoLedManager>.instance.SetLedGreen(ledNumber);
	}

	public void GetObjectData(SerializationInfo info, StreamingContext context)
	{
		base.GetObjectData(info, context);
		info.AddValue("ledIndex", this.ledIndex);
	}

	public LedAction(SerializationInfo info, StreamingContext context) : base(info, context)
	{
		// The "ledIndex" key must match the one written in GetObjectData.
		this.ledIndex = (int)info.GetValue("ledIndex", typeof(int));
	}
}
