/*
 * Names a mission event and its points; the context menu adds another such component.
 */
using UnityEngine;

[AddComponentMenu("Code Stuff/Event Score")]
public class MissionEventScore : MonoBehaviour
{
    public string eventName = "";
    public int score = 1;

    [ContextMenu("Add Score")]
    void AddScore()
    {
        gameObject.AddComponent(GetType().ToString());
    }
}
