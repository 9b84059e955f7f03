using UnityEngine;

/// <summary>
/// The first step of a Timeline state: where the actor stands, and which way it faces, when the
/// state starts. Both are in world space.
/// </summary>
[AddComponentMenu("Action/Timeline Setup")]
public class TimelineSetup : MonoBehaviourExt
{
    public Vector3 startPosition;
    public Vector3 startDirection = Vector3.forward;
}
