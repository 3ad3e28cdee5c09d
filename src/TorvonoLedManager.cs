using GILES;
using UnityEngine;

/// <summary>
/// The workstation's lamps: SetLedGreen lights one green and shows the others red; -1 (no lamp)
/// turns them all red.
/// </summary>
public class TorvonoLedManager : pb_MonoBehaviourSingleton<TorvonoLedManager>
{
    public Renderer[] leds = new Renderer[0];

    public void SetLedGreen(int ledNumber)
    {
        for (int i = 0; i < leds.Length; i++)
        {
            leds[i].material.color = i == ledNumber ? Color.green : Color.red;
        }
    }
}
