/*
 * Runs a scripted actor through named states. Each state's name sits in _states at the same index
 * as its step list among the twenty _actionList fields. Start records where the actor was placed
 * and subscribes Signal to mission events, and an event whose name matches a state switches to
 * that state. SetupState moves the actor to the TimelineSetup that is the first step of the state.
 * GetActions also stamps each step with the state that owns it, and OnDrawGizmos chains the
 * current state's steps from that start point.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// A scripted actor: named states, each a list of steps. The first step of a state is its
/// TimelineSetup; a mission signal with the name of a state starts that state.
/// </summary>
public class Timeline : MonoBehaviourExt
{
    /// <summary>
    /// Index i names the state whose steps are in _actionList i; names past the twentieth never
    /// match.
    /// </summary>
    public string[] _states = new string[0];

    public MonoBehaviourExt[] _actionList0 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList1 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList2 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList3 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList4 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList5 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList6 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList7 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList8 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList9 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList10 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList11 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList12 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList13 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList14 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList15 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList16 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList17 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList18 = new MonoBehaviourExt[0];
    public MonoBehaviourExt[] _actionList19 = new MonoBehaviourExt[0];

    /// <summary>
    /// When false, gizmos skip steps whose execution time from their start point is zero.
    /// </summary>
    public bool drawInstantaneousComponents = false;

    [HideInInspector]
    public string currentState = "";

    // Where the actor was placed, taken before anything moves it; script points are relative to it.
    private bool placed = false;
    /// <summary>
    /// Set once by TakePlacement; later moves of the actor leave it unchanged.
    /// </summary>
    private Matrix4x4 placement;

    public string Name
    {
        get { return name; }
    }

    public virtual void Start()
    {
        // The placement is taken first, so it records the scene position before any state moves
        // the actor.
        TakePlacement();
        HookUp();
    }

    public virtual void HookUp()
    {
        // Each call adds one more subscription of Signal.
        MissionManager.get.MissionEvent += Signal;
    }

    public void Signal(object sender, string name)
    {
        // Events whose names match no state are ignored.
        if (HasState(name))
            ChangeState(name);
    }

    public virtual void ChangeState(string state)
    {
        SetupState(state);
    }

    public void SetupState(string state)
    {
        // Taking the placement before the move keeps TransformPoint relative to where the actor
        // stood in the scene, not to the setup's start position.
        TakePlacement();
        currentState = state;
        TimelineSetup setup = GetSetup(state);
        if (setup != null)
        {
            transform.position = setup.startPosition;
            // A zero direction leaves the rotation as it is.
            if (setup.startDirection != Vector3.zero)
                transform.rotation = Quaternion.LookRotation(setup.startDirection);
        }
    }

    public bool HasState(string state)
    {
        return IndexOf(state) != -1;
    }

    public MonoBehaviourExt[] GetActions(string state)
    {
        int index = IndexOf(state);
        // An unknown or null state gives an empty array, never null.
        if (index == -1)
            return new MonoBehaviourExt[0];
        MonoBehaviourExt[] actions = ActionList(index);
        foreach (MonoBehaviourExt action in actions)
            if (action != null)
                action.ownedByState = state;
        return actions;
    }

    public Vector3 TransformPoint(Vector3 point)
    {
        TakePlacement();
        // Example: with the actor placed at (10,0,0), unrotated and unscaled, the point (1,0,0)
        // maps to (11,0,0).
        return placement.MultiplyPoint3x4(point);
    }

    public Vector3 GetStartPosition()
    {
        TimelineSetup setup = GetSetup(currentState);
        // Without a setup, the live transform is used instead.
        return setup != null ? setup.startPosition : transform.position;
    }

    public Vector3 GetStartDirection()
    {
        TimelineSetup setup = GetSetup(currentState);
        return setup != null ? setup.startDirection : transform.forward;
    }

    public void DrawActionGizmos()
    {
        Vector3 lastPoint = GetStartPosition();
        int stackNr = 0;
        foreach (MonoBehaviourExt action in GetActions(currentState))
        {
            // Null slots are skipped, and so is the setup, since it takes no time and only gives
            // the start point.
            if (action == null || action is TimelineSetup)
                continue;
            // The time probe moves a copy of lastPoint; DrawGizmo moves lastPoint itself, so the
            // next step starts where this one ends.
            Vector3 end = lastPoint;
            if (!drawInstantaneousComponents && action.GetExecutionTime(ref end) == 0)
                continue;
            action.DrawGizmo(ref lastPoint, ref stackNr);
            // Only drawn steps are counted.
            stackNr++;
        }
    }

    public virtual void OnDrawGizmos()
    {
        DrawActionGizmos();
    }

    public static Timeline[] GetTimelines()
    {
        return (Timeline[])FindObjectsOfType(typeof(Timeline));
    }

    private void TakePlacement()
    {
        // Only the first call records, whether it comes from Start, SetupState or TransformPoint.
        if (placed)
            return;
        placed = true;
        placement = transform.localToWorldMatrix;
    }

    private TimelineSetup GetSetup(string state)
    {
        MonoBehaviourExt[] actions = GetActions(state);
        // The setup must be the first step; any other type there gives null.
        return actions.Length > 0 ? actions[0] as TimelineSetup : null;
    }

    private int IndexOf(string state)
    {
        if (state == null)
            return -1;
        // The cap of 20 matches the number of lists, so ActionList always gets an index in range.
        for (int i = 0; i < _states.Length && i < 20; i++)
            if (_states[i] == state)
                return i;
        return -1;
    }

    private MonoBehaviourExt[] ActionList(int index)
    {
        MonoBehaviourExt[][] lists = {
            _actionList0, _actionList1, _actionList2, _actionList3, _actionList4,
            _actionList5, _actionList6, _actionList7, _actionList8, _actionList9,
            _actionList10, _actionList11, _actionList12, _actionList13, _actionList14,
            _actionList15, _actionList16, _actionList17, _actionList18, _actionList19 };
        // A null list field reads as an empty list.
        return lists[index] ?? new MonoBehaviourExt[0];
    }
}
