/*
 * Plays one looping soundtrack clip that survives scene loads. The get accessor instantiates the
 * prefab from Resources on first use. ChangeMode maps a SoundTrack value to a clip and starts
 * ChangeTo, which fades out the current clip through StopSound and then starts the new one at full
 * volume.
 */
using System.Collections;
using UnityEngine;

public class SoundTrackManager : MonoBehaviour {
	
	public AudioClip introSound;
	public AudioClip mainmenuSound;
	public AudioClip debriefSound;
	public AudioClip extroSound;
	public AudioClip creditsSound;
	
	private AudioSource source;
	private static SoundTrackManager instance;
		
	public static SoundTrackManager get
	{
		get
		{
			if(instance == null)
			{
				// instance is assigned only here, not in Awake, so a copy placed directly in a
				// scene is not what get returns.
				GameObject go = (GameObject)Instantiate(Resources.Load("Managers/SoundTrackManager"));
				instance = go.GetComponent(typeof(SoundTrackManager)) as SoundTrackManager;
			}
			
			return instance;
		}
	}
	
	// Use this for initialization
	void Awake () 
	{
		DontDestroyOnLoad(this);
		
		source = gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		source.loop = true;
	}
	
	public void ChangeMode(SoundTrack mode)
	{
		ChangeMode(mode, 0);
	}
	
	public void ChangeMode(SoundTrack mode, float fadeOutTime)
	{
		// Cancels any fade already under way; StopSound then fades from whatever volume that fade
		// had reached.
		StopAllCoroutines();
		
		switch (mode)
		{
		case SoundTrack.NONE:
			// A null clip fades out the current track and leaves silence.
			StartCoroutine("ChangeTo", new object[] {null, fadeOutTime});
			break;
		case SoundTrack.INTRO:
			StartCoroutine("ChangeTo", new object[] {introSound, fadeOutTime});
			break;
		case SoundTrack.MAINMENU:
			StartCoroutine("ChangeTo", new object[] {mainmenuSound, fadeOutTime});
			break;
		case SoundTrack.DEBRIEF:
			StartCoroutine("ChangeTo", new object[] {debriefSound, fadeOutTime});
			break;
		case SoundTrack.EXTRO:
			StartCoroutine("ChangeTo", new object[] {extroSound, fadeOutTime});
			break;
		case SoundTrack.CREDITS:
			StartCoroutine("ChangeTo", new object[] {creditsSound, fadeOutTime});
			break;
		default:
			Debug.LogError("Unhandled SoundTrack " + mode);
			break;
		}
	}
	
	private IEnumerator ChangeTo(object[] parameters)
	{
		AudioClip newClip = parameters[0] as AudioClip;
		// The arguments arrive boxed in one array, because coroutines started by name take a
		// single parameter.
		float fadeOut = (float)parameters[1];
		
		if(source.isPlaying)
		{
			yield return StartCoroutine("StopSound", fadeOut);
		}
		
		if(newClip)
		{
			source.volume = 1;
			source.clip = newClip;
			source.Play();
		}
	}
	
	private IEnumerator StopSound(float time)
    {
        if (time > 0)
        {
            // The rate is set so the fade lasts time seconds from any starting volume: volume 1
            // over 2 s falls 0.5 per second. A time of zero or less stops at once.
            float interval = source.volume/time;
           
            while (source.volume > 0)
            {
                source.volume = Mathf.Max(source.volume - interval * Time.deltaTime, 0);
                yield return 0;
            }
        }
		
        source.Stop();
		// Restore the sound for next clip!
		source.volume = 1;
    }
	
	private void OnLevelWasLoaded(int level)
	{
		// Scene index 1 brings in the main menu music after a 2 s fade-out; index 2 fades to
		// silence.
		if(level == 1)
		{
			get.ChangeMode(SoundTrack.MAINMENU, 2f);
		}
		if (level == 2)
		{
			ChangeMode(SoundTrack.NONE, 2f);
		}
	}
	
}
