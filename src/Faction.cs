using UnityEngine;

/// <summary>
/// A faction that MapClicker.PickFaction picks by its collider; its name is its object's name.
/// </summary>
public class Faction : MonoBehaviour
{
}
