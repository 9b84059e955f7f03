using System.Collections;
using UnityEngine;

/// <summary>
/// Base for every scripted step; a timeline calls Execute each update and moves on once it returns
/// true.
/// </summary>
public abstract class Action : MonoBehaviourExt
{
    /// <summary>
    /// -1 is the "not started" sentinel; Execute uses it to run StartAction exactly once per run.
    /// </summary>
    private float startTime = -1;
    /// <summary>
    /// 0 means no timer; subclasses set it to a duration in seconds, and -1 also counts as no timer
    /// in isWaitingForTimer.
    /// </summary>
    protected float minActionTime = 0;

    public float StartTime
    {
        get { return startTime; }
    }

    public float MinActionTime
    {
        get { return minActionTime; }
    }

    /// <summary>
    /// Looked up on every access, so an Action on an object without a Timeline returns null here.
    /// </summary>
    public Timeline owner
    {
        get { return GetComponent(typeof(Timeline)) as Timeline; }
    }

    /// <summary>
    /// Called when this action is about to start executing. 
    /// Actions in a timeline are executed in the order they are in with all clients, one at a time until the action returns false
    /// Useful when setting up wait-timers etc.
    /// Override ToString to have the info for the action printed. This is refreshed when the Execute() funciton returns true.
    /// </summary>
    /// <param name="npc">the NPC/Timeline that this action is part of</param>
    public virtual void StartAction(NPC npc)
    {
        // Stamped with game time, so pausing via timeScale also pauses elapsed time measured from
        // here.
        startTime = Time.time;
    }

    /// <summary>
    /// Called constantly until the return value is true, used to signify that this action is complete
    /// Useful for testing conditions, playing sounds
    /// </summary>
    /// <param name="npc">the NPC that this action is part of</param>
    /// <returns>true if this action is complete and the next action should be executed</returns>
    virtual public bool Execute(NPC npc)
    {
        // Lazy start: the first Execute call triggers StartAction, so callers never need to call
        // it themselves.
        if(startTime == -1)
            StartAction(npc);

        // The base never finishes on its own; subclasses decide completion, usually through
        // PopQueue.
        return false;
    }

    /// <summary>
    /// Called when this action is complete and the next action is ready to execute
    /// Useful for cleanup operations
    /// </summary>
    /// <param name="npc">the NPC that this action is part of</param>
    virtual public void Done(NPC npc)
    {
        // Clearing startTime here lets the same component run again later and start fresh.
        Reset();
    }

    /// <summary>
    /// Called when replacing this action with a default object, should reset the action to its original values
    /// </summary>
    virtual public void Reset()
    {
        startTime = -1;
        minActionTime = 0;
    }

    public bool isWaitingForTimer()
    {
        // Both 0 and -1 mean "not waiting"; any other value, including negatives, counts as a
        // pending timer.
        return (minActionTime != 0 && minActionTime != -1);
    }

    /// <summary>
    /// Should return a short, descriptive message that describes the action. Eg, "Look at Target"
    /// </summary>
    /// <param name="adv">True if the Timeline is in advanced mode</param>
    /// <returns>A description of the action</returns>
    public override string GetLabel(bool adv)
    {
        return "Action";
    }

    /// <summary>
    /// Should return description of this action including its variables. Used when debugging, or putting the action in "advanced" mode
    /// </summary>
    /// <returns>A description of the action, that includes information about its variables</returns>
    public override string ToString()
    {
        return "I'm an Action. Perhaps this method should have been overidden?";
    }

    /// <summary>
    /// Prints this action to the console, by default this just calls ToString(), but the user may choose to make a more advanced method.
    /// </summary>
    [ContextMenu("Print to console")]
    public void PrintToConsole()
    {
        Debug.Log(this);
    }

    /// <summary>
    /// Takes a list of actions and converts them to an ArrayList
    /// Useful for giving a Timeline/NPC a list of actions during initialisation
    /// </summary>
    /// <param name="actions">Any number of actions, comma seperated</param>
    /// <returns>An ArrayList containing the actions</returns>
    public static ArrayList BuildList(params Action[] actions)
    {
        ArrayList actionList = new ArrayList();

        foreach (Action a in actions)
            actionList.Add(a);

        return actionList;
    }

    public override float GetExecutionTime(ref Vector3 position) { return 0.0f; }

    public void DrawCube(Vector3 position, Color color, float size, int offset)
    {
        DrawCube(position, color, size, offset, 0.5f);
    }

    /// <summary>
    /// Gizmo helpers save and restore Gizmos.color so drawing one action never tints the next.
    /// </summary>
    public void DrawCube(Vector3 position, Color color, float size, int offset, float alpha)
    {
        Color actionCol = Gizmos.color;
        Color col = new Color(color.r, color.g, color.b, alpha);

        Gizmos.color = col;
        // offset is an int, so the vertical lift is offset/2 in float; for example offset 3 lifts
        // the cube 1.5 units.
        Vector3 pos = position + Vector3.up * offset / 2;
        Vector3 s = new Vector3(size, size, size);
        Gizmos.DrawCube(pos, s);
        Gizmos.color = actionCol;
    }

    public void DrawWireCube(Vector3 position, Color color, float size, int offset)
    {
        DrawWireCube(position, color, new Vector3(size, size, size), offset, 0.5f);
    }

    public void DrawWireCube(Vector3 position, Color color, float size, int offset, float alpha)
    {
        DrawWireCube(position, color, new Vector3(size, size, size), offset, alpha);
    }

    public void DrawWireCube(Vector3 position, Color color, Vector3 size, int offset)
    {
        DrawWireCube(position, color, size, offset, 0.5f);
    }
    public void DrawWireCube(Vector3 position, Color color, Vector3 size, int offset, float alpha)
    {
        Color actionCol = Gizmos.color;
        Color col = new Color(color.r, color.g, color.b, alpha);

        Gizmos.color = col;

        Gizmos.DrawWireCube(position + Vector3.up * offset / 2, size);
        Gizmos.color = actionCol;
    }

    public void DrawSphere(Vector3 position, Color color, float size, int offset)
    {
        DrawSphere(position, color, size, offset, 0.5f);
    }
    public void DrawSphere(Vector3 position, Color color, float size, int offset, float alpha)
    {
        Color actionCol = Gizmos.color;
        Color col = new Color(color.r, color.g, color.b, alpha);

        Gizmos.color = col;

        Gizmos.DrawSphere(position + Vector3.up * offset / 2, size);
        Gizmos.color = actionCol;
    }

    public void DrawWireSphere(Vector3 position, Color color, float size, int offset)
    {
        DrawWireSphere(position, color, size, offset, 0.5f);
    }
    public void DrawWireSphere(Vector3 position, Color color, float size, int offset, float alpha)
    {
        Color actionCol = Gizmos.color;
        Color col = new Color(color.r, color.g, color.b, alpha);

        Gizmos.color = col;

        Gizmos.DrawWireSphere(position + Vector3.up * offset / 2, size);
        Gizmos.color = actionCol;
    }

    public void DrawLine(Vector3 from, Vector3 to, Color color, int offset)
    {
        DrawLine(from, to, color, offset, 0.5f);
    }
    public void DrawLine(Vector3 from, Vector3 to, Color color, int offset, float alpha)
    {
        Color actionCol = Gizmos.color;
        Color col = new Color(color.r, color.g, color.b, alpha);

        Gizmos.color = col;

        // Integer division here: offset 2 gives (2-1)/2 = 0, offset 3 gives 1, so even offsets are
        // rounded down and only the start point is lifted.
        Gizmos.DrawLine(from + Vector3.up * ((offset == 0 ? 0 : offset - 1) / 2), to);
        Gizmos.color = actionCol;
    }
}
