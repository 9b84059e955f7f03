/*
 * Bundles a sound name with the GameObject passed in as its caller into one value.
 */
using UnityEngine;

public struct ParameterCollection
{
    public string soundName;
    public GameObject caller;

    public ParameterCollection(string soundName, GameObject caller)
    {
        this.soundName = soundName;
        this.caller = caller;
    }
}
