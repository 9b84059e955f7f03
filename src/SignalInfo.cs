/*
 * Holds a signal name together with the Timeline that sent it and a time value.
 */
using UnityEngine;

public class SignalInfo
{
    public string signal;
	public Timeline sender;
	public float time;
    
    public SignalInfo(string signal, Timeline sender, float time)
    {
        this.signal = signal;
        this.sender = sender;
        this.time = time;
    }
}
