/*
 * Holds editable state strings and a signal name. Fire raises a mission event and cuts the camera
 * to the player, and the Send Signal context menu raises the signal field as a mission event.
 */
using UnityEngine;
using System.Collections;

public class _FakeSignalScript : MonoBehaviour {
	public string zstate;
	public string xstate;
	public string cstate;
	public string vstate;
	public string bstate;
	public string astate;
	public string sstate;
	public string dstate;
	public string fstate;
	public string gstate;
	public string hstate;
	public string jstate;
	public string kstate;
	public string lstate;
	public string signal = "";
	public ArrayList keys = new ArrayList();
	public ArrayList signals = new ArrayList();

	void Start( ) {}

	void Fire( string state ) {
		MissionManager.get.FireMissionEvent( state );
		PersCamera.get.CutTo( PersPlayer.get.transform.position );
	}

	void Update() {
	}


	[ContextMenu( "Send Signal" )]
	public void SendSignal() {
		MissionManager.get.FireMissionEvent( signal );
	}
}
