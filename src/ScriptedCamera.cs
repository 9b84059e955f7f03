/*
 * Plays a cut sequence by snapping the target transform (the main camera unless set) to a list of
 * child camera poses, adding smooth noise shake every frame. Playback starts in Start, or on the
 * first mission event named by startingEvent. Each switch schedules the next through Invoke:
 * _editTime holds the delay before each cut and _editCamera the pose index. In the editor with
 * record set, number keys cut by hand and append each cut to a file under /tmp named after the
 * object. Read Edits turns that file back into the two arrays.
 */
using UnityEngine;
using System.IO;
using System.Collections;

[AddComponentMenu("Camera/Camera Scripter")]
public class ScriptedCamera : MonoBehaviour {

	Transform targetTransform;

	float positionShake = .2f;
	float rotationShake = .3f;

	const float kShakeSpeed = .15f;

	Component[] comps;

	[System.NonSerialized]
	public SpringDamper target;
	[System.NonSerialized]
	public SpringDamper position;

	int cursor = 0;

	public string startingEvent;
	public bool record;
	public bool keepRunning;
	bool hasRecorded;
	bool hasSwitched;

	Vector3 _position;
	Quaternion rot;

	float startTime = -1;
	int current=-1;

	GameMode oldGameMode;

	public float[] _editTime;
	public int[] _editCamera;
	public Transform[] cameras;

	void OnDrawGizmos () {
		Gizmos.DrawIcon (transform.position, "Camera Gizmo.tiff");
	}

	void Start () {
		if( targetTransform == null) {
			targetTransform = Camera.main.transform;
		}

		MissionManager.get.MissionEvent += new MissionEventHandler(MissionEvent);

		position = new SpringDamper (1.5f, 10f);
		position.Init (targetTransform.position);
		target = new SpringDamper (1.5f, 10f);
		target.Init (targetTransform.TransformPoint( Vector3.forward ));

		if( Application.isEditor && record )
			File.Delete( "/tmp/" + gameObject.name );
		if( startingEvent != "" )
			enabled = false;
		else {
			startTime = Time.time;
			if( _editTime.Length > 0)
				Invoke("PlayNextSwitch", _editTime[cursor]);
		}
	}

	public void MissionEvent(object sender, string name) {
		// The startTime check lets only the first matching event start playback.
		if( name == startingEvent && startTime == -1 ) {
			startTime = Time.time;
			if( _editTime.Length > 0)
				Invoke("PlayNextSwitch", _editTime[cursor]);
			enabled = true;
		}
	}

	public void Stop() {
		enabled = false;
		if( keepRunning == false )
			MissionManager.gameMode = oldGameMode;
	}

	public void Advance() {
	}

	public void Advance (bool disableCurrent) {
	}

	void RecordKeyStrokes() {
		// Keys [1] to [9] map to indices 0 to 8, and [0] maps to index 9, which stops the
		// sequence.
		string[] keys = {"[1]","[2]","[3]","[4]","[5]","[6]","[7]","[8]","[9]","[0]"};
		int ind = 0;
		foreach( string key in keys ) {
			if (Input.GetKey (key)) {
				hasRecorded = true;
				// Once a key is used, scheduled cuts are cancelled and SwitchCamera queues no new
				// ones.
				CancelInvoke( "PlayNextSwitch" );
				SwitchCamera(ind);
			}
			ind++;
		}
	}
	void SwitchCamera(int next) {

		// Index 9 is let through so it can stop the sequence even with fewer than ten poses.
		if( next >= cameras.Length && next != 9 )
			return;

		hasSwitched = true;

		// The game mode is saved only on the first switch, scheduled or keyed. Stop restores it
		// unless keepRunning is set.
		if( current == -1 ) {
			oldGameMode= MissionManager.gameMode;
			MissionManager.gameMode = GameMode.CUTSCENE;
		}

		float localTime = Time.time - startTime;

		// A held key calls this every frame, but a line pair is written only when the index
		// changes.
		if( current != next && record ) {
			using (var writer = new StreamWriter("/tmp/" + gameObject.name, true)) {
				current = next;
				writer.Write( "" + next + "\n" + localTime + "\n" );
			}
		}
		current = next;

		if( next == 9) {
			Stop();
			return;
		}

		enabled = true;
		rot = cameras[ next ].transform.rotation;
		_position = cameras[ next ].transform.position;
		if (!hasRecorded) {
			cursor++;
			if (cursor < _editTime.Length)
				Invoke ("PlayNextSwitch", _editTime [cursor]);
		}
	}

	void PlayNextSwitch() {
		SwitchCamera( _editCamera[cursor] );
	}

	void LateUpdate () {
		if( record && Application.isEditor )
			RecordKeyStrokes();

		// Shake starts only after the first cut, either scheduled (cursor above 0) or keyed.
		if( cursor > 0 || hasRecorded )
			ApplyShake();
	}

	void UpdateCamera () {
	}

	void ApplyShake() {
		Vector3 r = SmoothRandom.GetVector3( kShakeSpeed, 0f ) - new Vector3(0.35f,0.35f,0.35f);
		Vector3 t = SmoothRandom.GetVector3( kShakeSpeed, .2f ) - new Vector3(0.35f,0.35f,0.35f);
		// Subtracting 0.35 centres the noise. Fixing z at 1/rotationShake (about 3.3 for 0.3)
		// keeps the look direction near forward, so a larger rotationShake tilts further.
		t.z = 1f/this.rotationShake;
		Quaternion q = Quaternion.LookRotation(t);
		
		targetTransform.position = _position + (r * positionShake);
		targetTransform.rotation = rot* q;
	}

	[ContextMenu( "Add Camera" )]
	void AddCameras () {
		// The new pose starts at this object's position and rotation. CameraPosition brings in a
		// Camera, whose depth is set to 1.
		GameObject g = new GameObject( "Pos " + (cameras.Length+1) );
		g.AddComponent( typeof(CameraPosition) );
		g.transform.parent = transform;
		g.transform.position = transform.position;
		g.transform.rotation = transform.rotation;
		g.camera.depth = 1;

		ArrayList a = new ArrayList( cameras );
		a.Add( g.transform );
		cameras = a.ToArray( typeof(Transform) ) as Transform[];
	}

	[ContextMenu( "Read Edits" )]
	void ReadEditingFile () {
		string[] arr;
		using (System.IO.StreamReader file = new System.IO.StreamReader("/tmp/" + gameObject.name)) {
			arr = file.ReadToEnd( ).Split('\n');
		}
		ArrayList c = new ArrayList();
		ArrayList t = new ArrayList();

		float lastTime = 0;
		// The file alternates index lines and absolute time lines, and times become deltas. For
		// "2\n1.5\n0\n4\n" the split yields five items with the trailing empty one skipped, giving
		// cameras [2, 0] and delays [1.5, 2.5].
		for( int i = 0; i < arr.Length-1; i+=2 ) {
			float time =( float )double.Parse(arr[i+1]);
			c.Add ( int.Parse(arr[i]) );
			t.Add (time - lastTime);
			lastTime = time;
		}
		_editTime = t.ToArray( typeof(float) ) as float[];
		_editCamera = c.ToArray( typeof(int) ) as int[];
	}

	[ContextMenu( "Clear Edits" )]
	void ClearEdits () {
		ArrayList c = new ArrayList();
		ArrayList t = new ArrayList();
		_editTime = t.ToArray( typeof(float) ) as float[];
		_editCamera = c.ToArray( typeof(int) ) as int[];
	}
}
