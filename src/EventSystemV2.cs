/*
 * EventSystem subclass that publishes itself through the static ESV2 property in Awake. The
 * property is null until one instance wakes, and the last to wake wins.
 */
using UnityEngine.EventSystems;

public class EventSystemV2 : EventSystem
{
    private static EventSystemV2 eventSystemV2;

    public static EventSystemV2 ESV2
    {
        get
        {
            return eventSystemV2;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        eventSystemV2 = this;
    }

}
