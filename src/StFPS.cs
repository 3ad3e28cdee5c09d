using System.Collections.Generic;
using UnityEngine;

public static class StFPS
{
    static List<float> fpsBuffer = new List<float>();
    static float fpsSum = 0;
    static int fps = 0;

    /// <summary>
    /// Averages 1/deltaTime over frameUpdate+1 calls and returns that value until the next
    /// batch. With frameUpdate 9, it updates every 10 calls and returns 0 before the first batch.
    /// </summary>
    public static int Counter(int frameUpdate, float deltaTime)
    {
        int count = fpsBuffer.Count;

        if (count <= frameUpdate)
            fpsBuffer.Add(1.0f / deltaTime);
        else
        {
            for (int i = 0; i < count; i++)
            {
                fpsSum += fpsBuffer[i];
            }
            fpsBuffer = new List<float>() { 1.0f / deltaTime };
            fpsSum /= count;
            fps = Mathf.RoundToInt(fpsSum);
            fpsSum = 0;
        }
        return fps;
    }
}
