/*
 * An NPC queue action that walks through a list of points, given in world space or relative to the
 * NPC, either in straight legs or along paths the NPC requests, while a movement animation and a
 * distance-faded sound play. StartAction picks speed, animation and sound. Execute runs each step
 * and returns false until the last point is reached, then pops the action off the NPC's queue.
 * Done stops the sound and destroys its object. GetExecutionTime estimates the walk's duration
 * separately and caches the result.
 */
using UnityEngine;

/// <summary>
/// Walks to a specified position
/// </summary>
[AddComponentMenu( "Action/Walk" )]
public class WalkAction : Action {
	private Vector3[] lastPoints = new Vector3[1];
	public Vector3[] points;
	private Vector3 lastPosition = new Vector3( );
	private Vector3 lastEndPosition;
	private int index;

	public string movementAnimation="";
	public float movementSpeed=0;
	private bool findPath=true;
	private bool local=true;
	public bool walkStrait=true;
	private bool lastLocal=true;
	AudioSource sound;
	float maxSoundVolume;
	public bool run;
	private NavigationPath path;

	public WalkAction() {}
	/// <summary>
	/// Walks to the specified position
	/// </summary>
	/// <param name='destination'>
	/// The destination to walk towards
	/// </param>
	public WalkAction( Vector3 destination ) : this( destination, false ) { }
	/// <summary>
	/// Walks to the specified position
	/// </summary>
	/// <param name='destination'>
	/// The destination to walk towards
	/// </param>
	public WalkAction( Vector3 destination, bool local ) { 
		this.points = new Vector3[1];
		this.points[0] = destination;
		this.walkStrait=false;
		this.local = local;
	}
	public override void Reset() {
		base.Reset( );
		index = 0;
		findPath = true;
		sound = null;
		maxSoundVolume = 0;
	}

	public override void StartAction( NPC npc ) {
		base.StartAction( npc );

		// A zero speed is replaced by the NPC's run or walk speed. Because the field itself is
		// set, that value is kept for later runs.
		if( this.movementSpeed == 0 )
			if( run)
				this.movementSpeed = npc.runSpeed;
			else
				this.movementSpeed = npc.walkSpeed;

		if( !npc.AnimationController.HasAnimation( this.movementAnimation ) ) {
			if( this.movementAnimation != "" )
				Debug.LogWarning( "WalkTo: Could not find movementanimation (" + this.movementAnimation + ") for " + npc.name + " Resetting to default", npc );
			if( run )
				this.movementAnimation = "Run_Fast";
			else
				this.movementAnimation = "Walk";
		}

		if( !npc.AnimationController.IsPlaying( this.movementAnimation ) )
			npc.AddToQueue( new AnimationAction( this.movementAnimation, true, false, true, 0.2f, false), true );
		
		if( walkStrait ) {
			// The NPC faces the first point, with pitch and roll cleared so only its heading
			// changes.
			npc.SetMoveStraitDestination( local ? npc.TransformPoint( points[index] ) : points[index] );
			npc.cachedTransform.LookAt( local ? npc.TransformPoint( points[index] ) : points[index] );
			npc.cachedTransform.eulerAngles = new Vector3( 0, npc.cachedTransform.eulerAngles.y, 0 );
		}

		npc.StopAnimationSound( );
		sound = SoundManager.get.GetSoundByAnimation( npc.AnimationController.GetClip( this.movementAnimation ), npc );
		if( sound ) {
			sound.Play( );
			maxSoundVolume = sound.volume;
		}
	}
	
	public override bool Execute( NPC npc ) {
		base.Execute( npc );
		
		if( sound ) {
			// Outside a cutscene the sound is muted. Inside one, its volume eases toward the
			// starting volume scaled by camera distance.
			if( MissionManager.gameMode == GameMode.CUTSCENE )
				sound.volume = Mathf.Lerp( sound.volume, maxSoundVolume * GetMovementSoundVolume( npc ), Utilities.soundLerp );
			else
				sound.volume = 0;
		}

		if( !walkStrait ) {
			// In path mode with no current path, a path to the current point is requested. With
			// findPath off, as after the last point, the action pops instead.
			if( npc.path == null ) {
				if( findPath )
					npc.GetPath( local ? npc.TransformPoint( points[index] ) : points[index] );
				else
					return npc.PopQueue( this );
			} else if( npc.Move( run, movementSpeed ) ) {
				npc.path = null;
				// Arriving advances to the next point, whose path is requested on the following
				// call.
				if( index < points.Length - 1)
					index++;
				else {
					findPath = false;
					return npc.PopQueue( this );
				}
			}
		} else if( index < points.Length ) {
			// In straight mode, reaching a point aims the NPC at the next one. After the last
			// point, index equals the length and the following call pops.
			if( npc.MoveStrait( local ? npc.TransformPoint( points[index] ) : points[index], movementSpeed ) ) {
				index++;
				if( index < points.Length ) {
					npc.SetMoveStraitDestination( local ? npc.TransformPoint( points[index] ) : points[index] );
					npc.cachedTransform.LookAt( local ? npc.TransformPoint( points[index] ) : points[index] );
					npc.cachedTransform.eulerAngles = new Vector3( 0, npc.cachedTransform.eulerAngles.y, 0 );
				}
			}
		} else
			return npc.PopQueue( this );

		return false;
	}
	public override void Done( NPC npc ) {
		if( sound ) {
			sound.Stop( );
			Destroy( sound.gameObject );
		}
	}

	float GetMovementSoundVolume( NPC npc ) {
		float d = (Camera.main.transform.position - npc.cachedTransform.position).magnitude;
		// Volume falls linearly with distance from the main camera. With a range of 20, a distance
		// of 5 gives 0.75, and 20 or more gives 0.
		return Mathf.Max( 1 - (d / Utilities.maxMovementSoundRange), 0 );
	}

	// Time calculation
	float travelDistance;
	/// <summary>
	/// position enters as the walk's start and leaves as its end, so estimates for following
	/// actions continue from there.
	/// </summary>
	public override float GetExecutionTime( ref Vector3 position ) {
		NPC npc = base.gameObject.GetComponent( typeof(NPC) ) as NPC;

		// The estimate and the walk's end position are cached on the points, the start position and
		// the local flag. Any change forces a recompute.
		if( lastPoints.Length != points.Length || lastPosition != position || lastLocal != local )
			SetAllDirty( );
		else
			for( int i = 0; i < lastPoints.Length; i++ )
				if( lastPoints[i] != points[i] )
					SetAllDirty( );

		if( IsDirty ) {
			NotDirty( );
			SetAllDirty( );

			travelDistance = 0;

			lastPoints = (Vector3[])points.Clone( );
			lastPosition = position;
			lastLocal = local;

			if( walkStrait ) {
				foreach( Vector3 vec3 in points ) {
					travelDistance += Vector3.Distance( position, local ? npc.TransformPoint( vec3 ) : vec3 );
					position = ( local ? npc.TransformPoint( vec3 ) : vec3 );
				}
			} else {
				foreach( Vector3 x in points ) {
					path = PathFinder.auxGet.FindPath( position, local ? npc.TransformPoint( x ) : x, SpriteManager.auxGet.GetSprite( npc.spriteName ).costFactors);
					path.PostProcess( npc, position );
					foreach( Vector3 v3 in path.gatePoints ) {
						travelDistance += Vector3.Distance( v3, position );
						position = v3;
					}
				}
			}
			lastEndPosition = position;
		} else
			position = lastEndPosition;
		// Duration is distance divided by speed, falling back to the sprite's running or walking
		// speed when movementSpeed is 0. Legs of 3 and 4 at speed 2 give 3.5 seconds.
		return (travelDistance / ( movementSpeed > 0 ? movementSpeed : (run ? SpriteManager.auxGet.GetSprite( npc.spriteName ).speed.running : SpriteManager.auxGet.GetSprite( npc.spriteName ).speed.walking)));
	}

	public override string GetLabel( bool adv ) {
		return ( adv && run ? "Run" : "Walk" ) + (adv && walkStrait ? " strait" : "");
	}

	public override string ToString( ) {
		return "WalkAction. Current destination index: [" + index + "], run: " + run + ", walkStrait: " + walkStrait + ", local: " + local;
	}

	/// <summary>
	/// Draws a cube at the start and lines along the points or the last found path, white for
	/// walking and cyan for running. lastPoint is moved to the end so the next action's gizmo
	/// continues from there.
	/// </summary>
	public override void DrawGizmo( ref Vector3 lastPoint, ref int stackNr ) {
		if( points.Length > 0 )
			DrawCube( lastPoint, !run ? Color.white : Color.cyan, 0.3f, 0 );

		if( walkStrait ) {
			foreach( Vector3 v3 in points ) {
				Vector3 execPos = local ? owner.TransformPoint( v3 ) : v3;
				DrawLine( lastPoint, execPos, !run ? Color.white : Color.cyan, 0 );
				lastPoint = execPos;
			}
		} else {
			if( path != null ) {
				path.Draw( );
				foreach( Vector3 v3 in path.gatePoints ) {
					Vector3 newPos = v3;
					DrawLine( lastPoint, newPos, !run ? Color.white : Color.cyan, 0 );
					lastPoint = newPos;
				}
			}
		}
		stackNr = 0;
	}
}
