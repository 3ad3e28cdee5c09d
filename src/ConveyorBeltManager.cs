using System.Collections.Generic;
using System.Globalization;
using GILES;
using UnityEngine;

/// <summary>
/// The conveyor belt: once started, items are spawned at spawnPoint every spacing metres of travel
/// (a bad item with badChance when there are any, else SpawnGood) and carried along its forward
/// axis at speed, up to length metres. Every stopInterval seconds of running it stops for stopTime
/// seconds.
/// </summary>
public class ConveyorBeltManager : pb_MonoBehaviourSingleton<ConveyorBeltManager>
{
    public Transform spawnPoint;
    public float speed = 0.2f;
    public float stopInterval = 4f;
    public float stopTime = 2f;
    public float spacing = 0.5f;
    public float length = 3f;
    public float badChance = 0.3f;
    public bool started;
    public GameObject SpawnGood;

    readonly List<GameObject> bad = new List<GameObject>();
    readonly List<GameObject> items = new List<GameObject>();
    float runTime;
    float stoppedFor;
    float sinceSpawn;

    public void SetSpeed(float value)
    {
        speed = value;
    }

    /// <summary>
    /// The text is in the current culture's format, as the belt step writes it.
    /// </summary>
    public void SetStopInterval(string value)
    {
        stopInterval = float.Parse(value, CultureInfo.CurrentCulture);
    }

    public void SetStopTime(string value)
    {
        stopTime = float.Parse(value, CultureInfo.CurrentCulture);
    }

    public void AddBad(GameObject item)
    {
        bad.Add(item);
    }

    public void ClearBad()
    {
        bad.Clear();
    }

    /// <summary>
    /// Removes the items left from a previous run and puts the first one on the belt.
    /// </summary>
    public void InitItems()
    {
        foreach (GameObject item in items)
        {
            Destroy(item);
        }
        items.Clear();
        runTime = 0;
        stoppedFor = 0;
        Spawn();
    }

    void Spawn()
    {
        sinceSpawn = 0;
        GameObject prefab = bad.Count > 0 && Random.value < badChance ? bad[Random.Range(0, bad.Count)] : SpawnGood;
        if (prefab)
        {
            Transform at = spawnPoint ? spawnPoint : transform;
            items.Add(Instantiate(prefab, at.position, at.rotation));
        }
    }

    void Update()
    {
        if (!started)
        {
            return;
        }

        if (stoppedFor > 0)
        {
            stoppedFor -= Time.deltaTime;
            return;
        }

        float step = speed * Time.deltaTime;
        Transform start = spawnPoint ? spawnPoint : transform;
        for (int i = items.Count - 1; i >= 0; i--)
        {
            // Items taken off the belt (destroyed or picked up elsewhere) are no longer carried.
            if (!items[i])
            {
                items.RemoveAt(i);
                continue;
            }
            items[i].transform.position += transform.forward * step;
            if (Vector3.Distance(items[i].transform.position, start.position) > length)
            {
                Destroy(items[i]);
                items.RemoveAt(i);
            }
        }

        sinceSpawn += step;
        if (sinceSpawn >= spacing)
        {
            Spawn();
        }

        runTime += Time.deltaTime;
        if (stopInterval > 0 && runTime >= stopInterval)
        {
            runTime = 0;
            stoppedFor = stopTime;
        }
    }
}
