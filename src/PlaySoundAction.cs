/*
 * Plays, loops or stops a named sound through SoundManager, and the action leaves the queue at
 * once. With waitForSound, PLAY and LOOP set minActionTime to the sound's length. GetExecutionTime
 * reports the same length from SoundManager.auxGet for previews.
 */
using UnityEngine;

[AddComponentMenu("Action/Play Sound")]
public class PlaySoundAction : Action
{
    public SoundMode soundMode = SoundMode.PLAY;
    public string soundName = "";
    public bool waitForSound = false;
    
    /**
	 * Default constructor
	 */
	public PlaySoundAction(){}

    public override void StartAction(NPC npc)
    {
        base.StartAction(npc);
        
        switch(soundMode)
        {
        	case SoundMode.PLAY:
        		SoundManager.get.PlaySound(soundName, npc);
        	   break;
        	case SoundMode.LOOP:
        		// In LOOP mode the AudioSource from GetSound is played directly and is not stopped
        		// automatically. A sound the manager does not know gives no source and plays nothing.
        		AudioSource loop = SoundManager.get.GetSound(soundName, npc);
        		if(loop != null) loop.Play();
        	   break;        	   
        	case SoundMode.STOP:
        		// Searches this action's own GameObject and its children, not the NPC. Every
        		// AudioSource whose GameObject name equals soundName is stopped, and that
        		// GameObject is destroyed.
        		foreach(AudioSource a in GetComponentsInChildren(typeof(AudioSource)))
        	   {
        	   		if(a.gameObject.name == soundName)  
        	   		{
        	   			a.Stop();
        	   			Destroy(a.gameObject);
					}
        	   }
        	   break;
        	default:
        		Debug.LogWarning("Unknown SoundMode: " + soundMode);
        	   break;
        }

        // STOP is left out because no sound remains to wait for.
        if (waitForSound && soundMode != SoundMode.STOP)
            minActionTime = SoundManager.get.GetSoundLength(soundName);
    }
    
    public override bool Execute(NPC npc)
	{
		base.Execute(npc);
		
		return npc.PopQueue(this);
    }
    
    public override float GetExecutionTime(ref Vector3 position)
	{
        if(waitForSound && (soundMode == SoundMode.PLAY || soundMode == SoundMode.LOOP))
        {
        	return SoundManager.auxGet.GetSoundLength(soundName);
        }
        
        return 0;
    }
    
	public override string GetLabel(bool adv)
    {
    	// Capitalises only the first letter of the mode name, so LOOP becomes "Loop". The label is
    	// then "Loop rain" in advanced mode or "Loop sound" otherwise.
    	string soundModeString = soundMode.ToString().Substring(0,1).ToUpper() + soundMode.ToString().Substring(1,soundMode.ToString().Length-1).ToLower();
    	return soundModeString + " " + (adv ? soundName : "sound");
    }
    
    public override string ToString()
	{
		return "PlaySoundAction: " + soundName;
	}
}
