using UnityEngine;

/// <summary>
/// A region of the map that MapClicker.PickRegion picks by its collider.
/// </summary>
public class MapRegion : MonoBehaviour
{
    public string humanName = "";
}
