/*
 * Draws one particle dot for each ConversationAgent whose dialogue is active, in a radar view that
 * turns and shifts with the main camera's PersCamera. Start subscribes to ConversationManager
 * events and looks up the camera and the particle emitter. It also registers the parent camera
 * with MouseManager. After that, LateUpdate rebuilds the dots every frame and pulses their tint,
 * while conversation events show or hide the parent object.
 */
using UnityEngine;

/// <summary>
/// Radar screen that shows the positions of the conversation agents whose dialogue is active.
/// </summary>
public class Radar : MonoBehaviour
{
	
	// Source cemrea that connects this radar screen to the real world via topdown photography
	PersCamera sourceCamera;
	ParticleEmitter particles;
	
	/// <summary>
	/// Filled by FindObjectsOfType on first use and searched again only while empty. Once any
	/// agents are found, agents created later are not added.
	/// </summary>
	ConversationAgent[] conversationAgents;
	float colorLerpValue;
	
	
	void Start()
	{
		ConversationManager.get.ConversationEvent += new ConversationEventHandler(OnConversationEvent);
		
		sourceCamera = (PersCamera)Camera.main.GetComponent( typeof( PersCamera ) );
		if( sourceCamera == null )
		{
			Debug.LogError("Unable to find source camera", this);
		}
		
		particles = (ParticleEmitter)GetComponentInChildren( typeof( ParticleEmitter ) );
		if( particles == null )
		{
			Debug.LogError("Unable to find radar dot particle system", this);
		}
		
		UpdateParticles();
		
		MouseManager.get.AddBlockingCamera( transform.parent.camera );
		
	}
	
	void LateUpdate()
	{
		
		// The camera's up vector is mapped into the radar plane: its z becomes the negated radar y
		// and z is zeroed, so the radar turns with the camera's heading.
		Vector3 lookDir = sourceCamera.transform.TransformDirection( Vector3.up );
		lookDir.y = -lookDir.z;
		lookDir.z = 0.0f;
		
		transform.rotation = Quaternion.LookRotation( lookDir, new Vector3(0,0,-1) );
		
		// centerView uses the same 0.01 scale as agent positions in UpdateParticles, keeping dots
		// and view centre aligned; y is pinned at -1.
		Vector3 radarOffset = sourceCamera.centerView;
		radarOffset *= 0.01f;
		radarOffset.y = -1.0f;
		
		transform.localPosition = transform.TransformDirection( radarOffset );
		
		// Repeat(t, 2) climbs from 0 to 2, so 1 minus it runs from 1 to -1, and squaring turns
		// that into a 2-second pulse. For example, t=0 gives 1, t=0.5 gives 0.25 and t=1 gives 0.
		float blinkValue = 1.0f - Mathf.Repeat( Time.time, 2 );
		blinkValue *= blinkValue;
		particles.renderer.material.SetColor( "_TintColor", new Color(blinkValue, blinkValue, blinkValue, 1.0f) );
		
		UpdateParticles();

	}
	
	
	void UpdateParticles()
	{
		
		// Dots are emitted with infinite lifetime, so clearing first is what stops them piling up
		// each frame.
		particles.ClearParticles();
		
		if ( conversationAgents == null || conversationAgents.Length == 0 ) conversationAgents = (ConversationAgent[])FindObjectsOfType(typeof(ConversationAgent));
		
		foreach( ConversationAgent agent in conversationAgents )
		{
			if( agent.dialogueActive )
			{
				Vector3 agentRelativePos = agent.transform.position;
			
				// World position is scaled by -0.01; for example, an agent at (100, 0, 50) becomes
				// (-1, 0, -0.5) in emitter space.
				agentRelativePos *= -0.01f;
				particles.Emit( agentRelativePos, new Vector3(0,0,0), 0.06f, Mathf.Infinity, Color.white );
			}
			
		}
	}
	
	public void OnConversationEvent( object sender, ConversationEventArgs arg)
	{
		// Only the playing event shows the radar; every other event type hides its parent object.
		if( arg.type == ConversationEventArgs.Type.playing )
		{
			transform.parent.gameObject.active = true;
		}else if( arg.type == ConversationEventArgs.Type.cancelled ){
			transform.parent.gameObject.active = false;
		}else{
			transform.parent.gameObject.active = false;
		}
	}

}
