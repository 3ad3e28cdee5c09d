/*
 * Lets several EventSystems coexist by making this one current only while its own update runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MyEventSystem : EventSystem
{
    public static MyEventSystem instance;

    protected override void Start()
    {
        instance = this;

        base.Start();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
    }

    protected override void Update()
    {
        EventSystem current = EventSystem.current;
        // The previous current system is restored afterwards, so other code keeps seeing it as
        // current.
        EventSystem.current = this;
        base.Update();
        EventSystem.current = current;
    }
}
