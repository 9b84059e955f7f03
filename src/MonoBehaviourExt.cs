using UnityEngine;

/// <summary>
/// Base of the scripted steps and setups a Timeline holds. It declares no engine message of its own.
/// </summary>
public class MonoBehaviourExt : MonoBehaviour
{
    /// <summary>
    /// The Timeline state whose action list holds this component.
    /// </summary>
    [HideInInspector]
    public string ownedByState = "";

    // One shared stamp: SetAllDirty moves it on, and an object is dirty until it has caught up.
    static int dirtyStamp = 1;
    int cleanStamp = 0;

    public static void SetAllDirty()
    {
        dirtyStamp++;
    }

    public bool IsDirty
    {
        get { return cleanStamp != dirtyStamp; }
    }

    public void NotDirty()
    {
        cleanStamp = dirtyStamp;
    }

    public virtual string GetLabel(bool adv)
    {
        return GetType().Name;
    }

    /// <summary>
    /// How long this step takes when run from position; a step that moves the actor moves position on.
    /// </summary>
    public virtual float GetExecutionTime(ref Vector3 position)
    {
        return 0.0f;
    }

    public virtual void DrawGizmo(ref Vector3 lastPoint, ref int stackNr)
    {
    }

    /// <summary>
    /// A link that, followed in an HTMLTexture page, sends method with arg to this object.
    /// </summary>
    public string URLForMessage(string method, string arg)
    {
        return "message:" + GetInstanceID() + "/" + method + "/" + System.Uri.EscapeDataString(arg);
    }
}
