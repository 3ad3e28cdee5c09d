/*
 * An ActionObject holding a Dropdown and an InputField; its serialization constructor passes
 * straight to the base.
 */
using System.Runtime.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class VoiceAction : ActionObject, ISerializable
{
    public Dropdown selector;
    public InputField inputField;

    public VoiceAction(SerializationInfo info, StreamingContext context) : base(info, context) { }
}
