/*
 * Holds conveyor belt settings (speed, stop time, stop interval) and pushes them to the shared
 * ConveyorBeltManager each time the action is triggered. The string setters turn typed text into
 * floats. All three values are saved and restored under fixed keys by GetObjectData and the
 * serialization constructor.
 */
using System;
using System.Runtime.Serialization;
using UnityEngine;

public class BeltSetterAction : ActionObject, ISerializable
{
    public float beltSpeed = 1;
    public float stopTime = 2;
    public float stopInterval = 4;

    public override void Start()
    {
        base.Start();
    }

    public override void Triggered(string id)
    {
        base.Triggered(id);

        // Stop interval and stop time are passed as current-culture strings, but speed is passed
        // as a float. The order is interval, then speed, then stop time.
        ConveyorBeltManager.instance.SetStopInterval(stopInterval.ToString());
        ConveyorBeltManager.instance.SetSpeed(beltSpeed);
        ConveyorBeltManager.instance.SetStopTime(stopTime.ToString());

    }

    public void SetSpeed(float value)
    {
        this.beltSpeed = value;
    }

    public void SetStopTime(string value)
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        var nfi = culture.NumberFormat;

        // Both ',' and '.' become the current culture's decimal separator before Convert.ToSingle
        // parses with that culture, so "1.5" and "1,5" both give 1.5. For example, under a culture
        // that uses ',', "1.5" becomes "1,5" and parses to 1.5.
        value = value.Replace(',', nfi.CurrencyDecimalSeparator[0]);
        value = value.Replace('.', nfi.CurrencyDecimalSeparator[0]);
        
        float f = Convert.ToSingle(value, culture);
        
        this.stopTime = f;
        
    }

    public void SetStopInterval(string value)
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        var nfi = culture.NumberFormat;

        value = value.Replace(',', nfi.CurrencyDecimalSeparator[0]);
        value = value.Replace('.', nfi.CurrencyDecimalSeparator[0]);
        
        float f = Convert.ToSingle(value, culture);
        
        this.stopInterval = f;
        
    }

    /// <summary>
    /// The "new" keyword hides the base method. The keys written here must match the ones the
    /// constructor below reads.
    /// </summary>
    public new void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue("beltSpeed", beltSpeed);
        info.AddValue("stopTime", stopTime);
        info.AddValue("stopInterval", stopInterval);
    }

    public BeltSetterAction(SerializationInfo info, StreamingContext context) :
        base(info, context)
    {
        beltSpeed     = info.GetSingle("beltSpeed");
        stopTime      = info.GetSingle("stopTime");
        stopInterval  = info.GetSingle("stopInterval");
    }
}
