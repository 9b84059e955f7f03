/*
 * Pauses a timeline until a mission signal with the matching name arrives, and estimates how long
 * that pause lasts for editor timing. At run time StartAction subscribes Signal to
 * MissionManager's MissionEvent, Signal pops the action when the names match, and Done
 * unsubscribes. GetExecutionTime simulates every timeline sharing this state: each walks forward
 * summing action times and recording sent signals, then each wait is paired with the earliest
 * later matching signal, and the result is stored on the wait actions themselves.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("Action/Wait For Signal")]
public class WaitForSignalAction : Action
{
    public string signal = "Signal";

    private NPC npc;

    float lastExecutionTime = 0.0f;
    string lastSignal = "";

    public WaitForSignalAction()
        : base() { }

    public override void StartAction(NPC npc)
    {
        base.StartAction(npc);
        // Kept so Signal, which receives only a sender and a name, knows whose queue to pop.
        this.npc = npc;
        // Subscribes on every start; Done unsubscribes once the action leaves the queue.
        MissionManager.get.MissionEvent += new MissionEventHandler(Signal);
    }

    public override void Done(NPC npc)
    {
        MissionManager.get.MissionEvent -= new MissionEventHandler(Signal);
        base.Done(npc);
    }

    public void Signal(object sender, string signalName)
    {
        // An empty signal name never matches.
        if (signal == signalName && signalName != "")
        {
            npc.PopQueue(this);
            // When the NPC has already been updated this frame, its queue is executed again at
            // once.
            if (npc.updatedThisFrame)
                npc.ExecuteQueue();
        }
    }

    public override float GetExecutionTime(ref Vector3 position) 
    {
        if (lastSignal != signal)
        {
            lastSignal = signal;
            SetAllDirty();
        }

        // The simulation runs only while marked dirty; otherwise the time stored by the last
        // simulation is returned, which another instance may have set through SetExecutionTime.
        if (IsDirty)
        {
            ArrayList timelineInfoArray = GetTimelineInfoArray();
            ArrayList waitingTimelines = new ArrayList();

            //progress each timeline to its nearest wait action to time 0 and save what timeline, time and pos it is at 
            ArrayList signalList = new ArrayList();
            foreach (TimelineInfo timelineInfo in timelineInfoArray)
                if (Progress(timelineInfo, timelineInfoArray, signalList))
                    waitingTimelines.Add(timelineInfo);

            timelineInfoArray = waitingTimelines;

            //start from the wait actions with the lowest time and find the timer to matching signal-actions that has the smallest difference.            
            while (timelineInfoArray.Count > 0)
            {
                // Example: A reaches a wait for "Go" at 2 s and B sends "Go" at 5 s, so A's wait
                // gets 3 s, and A resumes walking from 5 s, possibly adding more signals.
                TimelineInfo first = null;
                float firstTime = float.PositiveInfinity;
                foreach (TimelineInfo timelineInfo in timelineInfoArray)
                {
                    WaitForSignalAction currentWaitAction = (WaitForSignalAction)timelineInfo.timeline.GetActions(ownedByState)[timelineInfo.index];                    
                    // The signal must come from another timeline and be sent strictly after the
                    // wait begins; a signal at the same time or earlier is ignored.
                    foreach (SignalInfo si in signalList)
                        if (si.signal == currentWaitAction.signal && si.sender != timelineInfo.timeline && si.time > timelineInfo.time && si.time < firstTime)
                        {
                            firstTime = si.time;
                            first = timelineInfo;
                        }
                }

                // When no waiting timeline can be matched the loop stops, and those waits keep
                // their previous time.
                if (first != null)
                {
                    WaitForSignalAction currentWaitAction = (WaitForSignalAction)first.timeline.GetActions(ownedByState)[first.index];

                    currentWaitAction.SetExecutionTime(firstTime - first.time);
                    first.time = firstTime;

                    first.index++;
                    if (!Progress(first, timelineInfoArray, signalList))
                        timelineInfoArray.Remove(first);
                }
                else
                    break;
            }            
        }        

        return lastExecutionTime;
    }

    /// <summary>
    /// Returns true when the walk stops on a wait and false on a null entry or at the end of the
    /// list; the index, time and position in timelineInfo advance in place.
    /// </summary>
    private bool Progress(TimelineInfo timelineInfo, ArrayList timelineInfoList, ArrayList signalList)
    {
        MonoBehaviourExt[] actions = timelineInfo.timeline.GetActions(ownedByState);
        // The type checks are exact, so only WaitForSignalAction and AimAction count as waits and
        // other subclasses are timed like ordinary actions.
        while (timelineInfo.index < actions.Length) 
        {
            if (actions[timelineInfo.index] == null)
                break;
            else if (actions[timelineInfo.index].GetType() == typeof(SendSignalAction))
            {
                SendSignalAction sendSignalAction = (SendSignalAction)actions[timelineInfo.index];
                signalList.Add(new SignalInfo(sendSignalAction.signal, timelineInfo.timeline, timelineInfo.time));
                timelineInfo.index++;
            }
            else if (actions[timelineInfo.index].GetType() == typeof(WaitForSignalAction) || actions[timelineInfo.index].GetType() == typeof(AimAction))
                return true;
            else
            {
                timelineInfo.time += actions[timelineInfo.index].GetExecutionTime(ref timelineInfo.position);
                timelineInfo.index++;
            }
        }

        return false;
    }

    private ArrayList GetTimelineInfoArray()
    {
        Timeline[] timelines = Timeline.GetTimelines();
        ArrayList resultList = new ArrayList();
        foreach (Timeline timeline in timelines)
            if (timeline.HasState(ownedByState))
                resultList.Add(new TimelineInfo(timeline, ownedByState));

        return resultList;
    }

    private void SetExecutionTime(float time)
    {
       lastExecutionTime = time;
    }

    private Timeline GetTimeline()
    {
        return gameObject.GetComponent(typeof(Timeline)) as Timeline;
    }

    public override string GetLabel(bool adv)
    {
        return "Wait For " + (adv ? "\"" + signal + "\"" : "Signal");
    }

    public override string ToString()
    {
        return "WaitForSignalAction: " + signal;
    }
}
