/*
 * Tracks progress through a Timeline's actions for one state, starting at the start position of
 * the first action.
 */
using UnityEngine;

public class TimelineInfo
{
    public Timeline timeline;
    public int index;
    public float time;
    public Vector3 position;
    
    public TimelineInfo(Timeline timeline, string ownedByState)
    {
        this.timeline = timeline;
        // The first action must be a TimelineSetup; otherwise the as-cast gives null and reading
        // startPosition throws. index 1 is the entry after that setup.
        position = (timeline.GetActions(ownedByState)[0] as TimelineSetup).startPosition;
        index = 1;
        time = 0;
    }
}
