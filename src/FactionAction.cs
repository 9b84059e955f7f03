using UnityEngine;

/// <summary>
/// An action a faction takes: its Execute coroutine runs once the action is in play.
/// </summary>
public class FactionAction : MonoBehaviour
{
    void Start()
    {
        StartCoroutine("Execute");
    }
}
